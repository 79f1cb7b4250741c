/*
 * Holds the game's named colors as static get-only values, plus four lookup methods that map blood
 * kinds, materials and terrain kinds onto them. Callers either read a color directly or pass an
 * enum value to a Get method. The only work done on a call is the random pick among leaf colors.
 * Several entries multiply a color by a float, which in XNA scales all four channels including
 * alpha, giving a premultiplied translucent color.
 */
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches
{
	internal static class ColorPalette
	{
		internal static Color AcceptText { get; } = new Color(113, 175, 75);
		internal static Color AmmoEmpty { get; } = new Color(210, 50, 30);
		internal static Color AmmoLow { get; } = new Color(215, 140, 70);

		/// <summary>
		/// Color.Black * 0.6f scales every channel, so the result stays black but its alpha drops
		/// to roughly 153 of 255. BlackSmoke below has the same value.
		/// </summary>
		internal static Color BackgroundShade { get; } = Color.Black * 0.6f;
		internal static Color BlackSmoke { get; } = Color.Black * 0.6f;
		internal static Color BloodCreature { get; } = new Color(10, 11, 12);
		internal static Color BloodHuman { get; } = new Color(220, 10, 22);
		internal static Color Burp { get; } = Color.Green;

		internal static Color CancelText { get; } = new Color(175, 85, 75);
		internal static Color ChapterText { get; } = new Color(215, 205, 130);
		internal static Color Credits { get; } = new Color(195, 195, 195);

		internal static Color DisabledButton { get; } = Color.White * 0.6f;
		internal static Color DisabledText { get; } = Color.Gray;
		/// <summary>
		/// The fourth constructor argument is alpha, so this dust is partly transparent.
		/// GetTerrainParticleColor returns it for any terrain kind it does not list.
		/// </summary>
		internal static Color DustParticle { get; } = new Color(97, 84, 66, 150);
		/// <summary>
		/// Unlike its neighbours, this is a plain static field rather than a get-only property, so
		/// it can be reassigned at run time. InteractiveTargetMarker is the same.
		/// </summary>
		internal static Color EnemyTargetMarker = Color.Red * 0.5f;

		internal static Color Fart { get; } = new Color(65, 130, 62);
		internal static Color FileProgress { get; } = new Color(122, 77, 63);
		internal static Color FishLaugh { get; } = new Color(154, 206, 152);
		internal static Color FloorShadow { get; } = Color.Black * 0.4f;

		internal static Color GrassParticle { get; } = new Color(54, 85, 85);
		/// <summary>
		/// Array-valued entries return the same array instance on each read, so writing into an
		/// element changes it for every later reader.
		/// </summary>
		internal static Color[] GreenBlood { get; } = { new Color(50, 81, 27), new Color(70, 114, 40) };

		internal static Color[] HellLightningBoltParticle { get; } =
		{
			new Color(222, 105, 96),
			new Color(204, 62, 50),
			new Color(223, 53, 45),
			new Color(235, 112, 52),
			new Color(236, 187, 92)
		};

		/// <summary>
		/// HighlightedText, InventoryObjectLabel and NoiseMessage share this exact RGB value.
		/// </summary>
		internal static Color HighlightedText { get; } = new Color(255, 253, 113);
		internal static Color HitColor { get; } = new Color(255, 60, 0);
		internal static Color HitPointCreature { get; } = new Color(130, 130, 130, 200);
		internal static Color HitPointHuman { get; } = new Color(177, 77, 57);

		internal static Color InactiveAvatar { get; } = Color.White * 0.6f;
		internal static Color InteractionFrame { get; } = Color.White * 0.8f;
		internal static Color InteractiveTargetMarker = Color.White * 0.2f;
		internal static Color InventoryObjectLabel { get; } = new Color(255, 253, 113);

		internal static Color JournalCheckMark { get; } = new Color(95, 154, 60, 140);
		internal static Color JournalQuestionMark { get; } = new Color(141, 37, 34, 140);
		internal static Color JournalText { get; } = new Color(58, 50, 28, 180);

		internal static Color[] LeafImpact { get; } = { new Color(65, 100, 100), new Color(33, 66, 83), new Color(2, 25, 30) };
		internal static Color LedGreen1 { get; } = new Color(36, 255, 0);
		internal static Color LedGreen2 { get; } = new Color(140, 200, 130);
		internal static Color LedRed { get; } = new Color(240, 35, 35);

		/// <summary>
		/// Multiplying after construction scales the RGB channels and the alpha together to 30
		/// percent, so this background is a dim, mostly transparent blue.
		/// </summary>
		internal static Color MenuButtonBackground { get; } = new Color(44, 164, 218) * 0.3f;
		internal static Color MenuOptionActive { get; } = new Color(174, 255, 222);
		internal static Color MenuOptionHighlightEnd { get; } = new Color(125, 255, 200);
		internal static Color MenuOptionHighlightStart { get; } = new Color(210, 255, 236);
		internal static Color MenuOptionInactive { get; } = Color.White * 0.7f;
		internal static Color Message { get; } = new Color(246, 255, 183);
		internal static Color MessageBoxOrnament { get; } = Color.White * 0.35f;
		internal static Color MetalImpact { get; } = Color.LightYellow;
		internal static Color MoonDust { get; } = new Color(199, 201, 202);

		internal static Color NoiseMessage { get; } = new Color(255, 253, 113);

		internal static Color OptionActive { get; } = new Color(150, 215, 255);
		internal static Color OptionInactive { get; } = new Color(245, 245, 245);

		internal static Color PassportText { get; } = new Color(95, 67, 42);
		internal static Color PissParticle { get; } = new Color(173, 200, 106) * 0.9f;
		internal static Color Prompt { get; } = new Color(245, 245, 245);
		internal static Color PuddleParticle { get; } = new Color(14, 146, 194) * 0.8f;

		internal static Color RainImpact { get; } = new Color(47, 66, 73);

		internal static Color SlotEmpty { get; } = new Color(62, 108, 128) * 0.5f;
		internal static Color SlotObsolete { get; } = new Color(238, 229, 88) * 0.5f;
		internal static Color Smoke { get; } = Color.White * 0.3f;
		internal static Color Soul { get; } = Color.White * 0.6f;
		internal static Color SoulParticle { get; } = new Color(80, 160, 180);
		internal static Color SoulPrompt { get; } = new Color(130, 180, 225);
		internal static Color SpeechBubble { get; } = new Color(245, 245, 245);
		internal static Color SpeechBubbleBorder { get; } = new Color(25, 25, 25);
		internal static Color SpeechBubbleLabel { get; } = new Color(0, 0, 0, 100);
		internal static Color SpeechBubblerShadow { get; } = Color.Black * 0.4f;
		internal static Color SpeechBubbleText { get; } = new Color(43, 51, 58, 230);
		internal static Color SuggestionParticle { get; } = Color.White * 0.8f;

		internal static Color Text { get; } = new Color(240, 240, 240);
		internal static Color TractorBeamParticle { get; } = new Color(116, 207, 105);

		internal static Color Vanish { get; } = Color.Black;
		internal static Color VomitParticle { get; } = new Color(117, 106, 60) * 0.9f;

		internal static Color WoodImpact { get; } = new Color(125, 116, 113);

		/// <summary>
		/// Maps a blood kind to its splatter color. Any kind other than Human or Creature yields
		/// Color.Transparent, which draws nothing visible.
		/// </summary>
		internal static Color GetBloodColor(BloodKind bloodKind)
		{
			switch (bloodKind)
			{
				case BloodKind.Human:
					return BloodHuman;

				case BloodKind.Creature:
					return BloodCreature;

				default:
					return Color.Transparent;
			}
		}

		/// <summary>
		/// Uses the same split as GetBloodColor but returns the hit-point colors. The creature
		/// color carries alpha 200, so it is slightly see-through.
		/// </summary>
		internal static Color GetHitPointColor(BloodKind bloodKind)
		{
			switch (bloodKind)
			{
				case BloodKind.Human:
					return HitPointHuman;

				case BloodKind.Creature:
					return HitPointCreature;

				default:
					return Color.Transparent;
			}
		}

		internal static Color GetMaterialColor(Material material)
		{
			switch (material)
			{
				case Material.Metal:
					return MetalImpact;

				case Material.Wood:
					return WoodImpact;

				case Material.Leaf:
					// Each call picks from LeafImpact at random, passing Length - 1 (2 for the
					// three entries) to GameHelper.RandomNext, so repeated leaf impacts can differ
					// in color.
					return LeafImpact[GameHelper.RandomNext(LeafImpact.Length - 1)];

				default:
					return Color.Transparent;
			}
		}

		/// <summary>
		/// Grass and GrassLong share one color. Every unlisted terrain falls back to DustParticle
		/// rather than a transparent color, so a particle is always tinted.
		/// </summary>
		internal static Color GetTerrainParticleColor(TerrainKind terrainKind)
		{
			switch (terrainKind)
			{
				case TerrainKind.Grass:
				case TerrainKind.GrassLong:
					return GrassParticle;

				case TerrainKind.Piss:
					return PissParticle;

				case TerrainKind.Vomit:
					return VomitParticle;

				case TerrainKind.WaterPuddle:
					return PuddleParticle;

				default:
					return DustParticle;
			}
		}
	}
}
