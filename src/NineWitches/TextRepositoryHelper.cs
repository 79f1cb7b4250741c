/*
 * Builds localization keys of the form section, dot, entry. Some keys are fixed constants; others
 * append an enum or binding name to a section prefix. Two helpers resolve keys to localized text
 * through TextRepository.GetValue. Platform keys embed the name from GetPlatformName, which always
 * returns "Windows".
 */
using System;
using TinyEngine;

namespace NineWitches
{
	internal static class TextRepositoryHelper
	{
		/// <summary>
		/// Each constant is a complete key of the form section.entry.
		/// </summary>
		internal const string Abbreviations = "Languages.Abbreviations";
		internal const string And = "Misc.And";
		internal const string Autosave = "Misc.Autosave";
		internal const string CackleSoundCaption = "SoundCaptions.Cackle";
		internal const string ClosingCredits = "Misc.ClosingCredits";
		internal const string Controller = "Controls.Controller";
		internal const string DemoVersion = "Demo.DemoVersion";
		internal const string Device = "Controls.Device";
		internal const string Disclaimer = "Misc.Disclaimer";
		internal const string Ellipsis = "Misc.Ellipsis";
		internal const string EmptySlot = "Misc.EmptySlot";
		internal const string HaHa = "Commons.HaHa";
		internal const string HeilHitler = "German.HeilHitler";
		internal const string InventoryNotAvailable = "Messages.InventoryNotAvailable";
		internal const string Keyboard = "Controls.Keyboard";
		internal const string LessThanAMinute = "PlayTime.LessThanAMinute";
		internal const string LoadingGame = "Misc.LoadingGame";
		internal const string MenuNavigationBack = "Menu.Navigation.Back";
		internal const string MenuNavigationMove = "Menu.Navigation.Move";
		internal const string MenuNavigationSelect = "Menu.Navigation.Select";
		internal const string MessageBoxConfirm = "MessageBox.Confirm";
		internal const string MessageBoxControllerDisconnected = "MessageBox.ControllerDisconnected";
		internal const string MessageBoxExitGame = "MessageBox.ExitGame";
		internal const string MessageBoxExitToMainMenu = "MessageBox.ExitToMainMenu";
		internal const string MessageBoxOverwriteSaveSlot = "MessageBox.OverwriteSaveSlot";
		internal const string MessageBoxUnsavedProgress = "MessageBox.UnsavedProgress";
		internal const string MessageNoAmmo = "Messages.NoAmmo";
		internal const string MessageMindConnectionLost = "Messages.MindConnectionLost";
		internal const string No = "Misc.No";
		internal const string NotebookEntryAdded = "Messages.NotebookEntryAdded";
		internal const string NotebookUpdated = "Messages.NotebookUpdated";
		internal const string Obsolete = "Misc.Obsolete";
		internal const string OptionMenuNavigationMove = "OptionMenu.Move";
		internal const string OptionMenuNavigationSelect = "OptionMenu.Select";
		internal const string OttoModeDescription = "Menu.Buttons.OttoModeDescription";
		internal const string PlantThought = "Misc.PlantThought";
		internal const string PlayTimeHour = "PlayTime.Hour";
		internal const string PlayTimeHours = "PlayTime.Hours";
		internal const string PlayTimeMinute = "PlayTime.Minute";
		internal const string PlayTimeMinutes = "PlayTime.Minutes";
		internal const string SavingGame = "Misc.SavingGame";
		internal const string TelephoneSoundCaption = "SoundCaptions.TelephoneRinging";
		internal const string Yes = "Misc.Yes";

		/// <summary>
		/// These keys sit under the XboxOne section, while GetPlatformName returns Windows, so
		/// EncodePlatformMessageKey never produces them.
		/// </summary>
		internal const string XboxChangeActiveUser = "Menu.Custom.XboxOne.ChangeUser";
		internal const string XboxSignInUser = "Menu.Custom.XboxOne.SignInUser";

		public static string EncodeGoalId(GoalId goalId)
		{
			// The key follows the enum member's name, so a member named Start gives "Goals.Start".
			// Renaming a member changes its key.
			return "Goals." + goalId.ToString();
		}

		public static string EncodeInputBindingKey(InputBinding binding)
		{
			// This overload uses the binding's Name, while the GameInputBinding overload uses its
			// ToString text. Both share the InputBindings section.
			return "InputBindings." + binding.Name;
		}

		public static string EncodeInputBindingKey(GameInputBinding binding)
		{
			return "InputBindings." + binding.ToString();
		}

		public static string EncodePlatformMessageKey(string messageKey)
		{
			// Rejects null, empty or whitespace-only keys, so no key ends in a bare dot. "Save"
			// becomes "Menu.Custom.Windows.Save".
			if (string.IsNullOrWhiteSpace(messageKey))
			{
				throw new ArgumentException("Value cannot be null, empty or contain only whitespace.", "messageKey");
			}

			return "Menu.Custom." + GetPlatformName() + "." + messageKey;
		}

		public static string EncodeSentenceKey(Sentence sentence)
		{
			return "Sentences." + sentence.ToString();
		}

		/// <summary>
		/// The enum constraint accepts any verb enum, and the key uses the member name, not its
		/// numeric value.
		/// </summary>
		public static string EncodeVerbKey<T>(T verb) where T : Enum
		{
			return "Verbs." + verb.ToString();
		}

		public static string GamePadAdvice
		{
			// A fixed key under the Windows section, not built through GetPlatformName.
			get { return "Menu.Custom.Windows.GamePadRecommended"; }
		}

		public static string GetControlHelpKey(GameInputBinding binding)
		{
			return "ControlHelp." + binding.ToString();
		}

		public static string GetLocalizedEllipsis()
		{
			return TextRepository.GetValue(TextRepositoryHelper.Ellipsis);
		}

		public static string GetLocalizedVerb<T>(T verb) where T : Enum
		{
			// Encodes the verb with EncodeVerbKey and looks it up in one step, so both methods
			// share the Verbs section.
			return TextRepository.GetValue(EncodeVerbKey(verb));
		}

		public static string GetPlatformName()
		{
			return "Windows";
		}
	}
}
