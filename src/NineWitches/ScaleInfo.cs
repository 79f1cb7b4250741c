/*
 * Holds the uniform draw scales for text and images across the interface, each a Vector2 with
 * equal X and Y. GetTextScale maps the general text sizes to five of them. Items that share a
 * value, such as the many 0.1 text scales, still have their own fields so each can be tuned alone.
 */
using Microsoft.Xna.Framework;

namespace NineWitches
{
	internal static class ScaleInfo
	{
		internal static Vector2 AmmoMeter = new Vector2(0.1f);
		/// <summary>
		/// Chapter name and number differ by 0.01, so the name draws slightly larger.
		/// </summary>
		internal static Vector2 ChapterName = new Vector2(0.2f);
		internal static Vector2 ChapterNumber = new Vector2(0.19f);
		/// <summary>
		/// Character tokens and avatars are drawn above or below natural size: 1.4 and 1.25
		/// enlarge, while 0.75 and 0.5 shrink.
		/// </summary>
		internal static Vector2 CharacterTokenLarge = new Vector2(1.4f);
		internal static Vector2 CharacterTokenSmall = new Vector2(0.75f);
		internal static Vector2 CurrentAvatar = new Vector2(1.25f);
		internal static Vector2 HelpPopupDescription = new Vector2(0.1f);
		internal static Vector2 HitPoint = new Vector2(0.11f);
		internal static Vector2 LayerTitle = new Vector2(0.16f);
		internal static Vector2 JournalPageNumber = new Vector2(0.12f);
		internal static Vector2 JournalText = new Vector2(0.09f);
		internal static Vector2 JournalTitle = new Vector2(0.15f);
		/// <summary>
		/// The active menu option is drawn about 9 percent larger than the inactive one, 0.12
		/// against 0.11.
		/// </summary>
		internal static Vector2 MenuOptionActive = new Vector2(0.12f);
		internal static Vector2 MenuOptionInactive = new Vector2(0.11f);
		internal static Vector2 MenuButtonImage = new Vector2(0.8f);
		internal static Vector2 MenuButtonText = new Vector2(0.08f);
		internal static Vector2 MessageBoxMessageTitle = new Vector2(0.14f);
		internal static Vector2 MessageBoxText = new Vector2(0.11f);
		internal static Vector2 MessageBoxLabel = new Vector2(0.12f);
		internal static Vector2 MessageText = new Vector2(0.1f);
		internal static Vector2 NoiseMessageText = new Vector2(0.09f);
		internal static Vector2 PassportNumberText = new Vector2(0.15f);
		internal static Vector2 SpeechBubbleLabel = new Vector2(0.08f);
		internal static Vector2 SpeechBubbleText = new Vector2(0.1f);
		internal static Vector2 SubtitleText = new Vector2(0.1f);
		internal static Vector2 TextExtraLarge = new Vector2(0.18f);
		internal static Vector2 TextInventoryButtonText = new Vector2(0.09f);
		internal static Vector2 TextInventoryObjectAmount = new Vector2(0.09f);
		internal static Vector2 TextInventoryObjectName = new Vector2(0.1f);
		internal static Vector2 TextTokenHealthSmall = new Vector2(0.08f);
		internal static Vector2 TextControlHelp = new Vector2(0.09f);
		internal static Vector2 TextControlLabel = new Vector2(0.1f);
		internal static Vector2 TextCreditCategory = new Vector2(0.09f);
		internal static Vector2 TextCreditName = new Vector2(0.12f);
		internal static Vector2 TextCreditTitle = new Vector2(0.16f);
		internal static Vector2 TextEmptySlot = new Vector2(0.12f);
		internal static Vector2 TextLarge = new Vector2(0.14f);
		internal static Vector2 TextMedium = new Vector2(0.12f);
		internal static Vector2 TextMenuButtonDescription = new Vector2(0.08f);
		internal static Vector2 TextOption = new Vector2(0.1f);
		internal static Vector2 TextPrompt = new Vector2(0.1f);
		internal static Vector2 TextPromptLarge = new Vector2(0.12f);
		internal static Vector2 TextSaveSlot = new Vector2(0.08f);
		/// <summary>
		/// The smallest scale in this class, at 0.06.
		/// </summary>
		internal static Vector2 TextSaveSlotSmall = new Vector2(0.06f);
		internal static Vector2 TextSmall = new Vector2(0.1f);
		internal static Vector2 TextTiny = new Vector2(0.07f);
		internal static Vector2 TextTutorialControlInfo = new Vector2(0.1f);
		internal static Vector2 TextTutorialDescription = new Vector2(0.09f);
		internal static Vector2 TextTutorialTitle = new Vector2(0.12f);
		internal static Vector2 UnselectedAvatar = new Vector2(0.5f);

		/// <summary>
		/// Returns the general tiers: Tiny 0.07, Small 0.1, Medium 0.12, Large 0.14 and ExtraLarge
		/// 0.18. Medium and any value not listed fall to the default, so a new TextSize member
		/// draws at 0.12 until it gets its own case.
		/// </summary>
		internal static Vector2 GetTextScale(TextSize textScale)
		{
			switch (textScale)
			{
				case TextSize.Tiny: return TextTiny;
				case TextSize.Small: return TextSmall;
				case TextSize.Large: return TextLarge;
				case TextSize.ExtraLarge: return TextExtraLarge;
				default: return TextMedium;
			}
		}
	}
}
