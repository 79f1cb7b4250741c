/*
 * Loads the menu texture atlas through the base Atlas constructor, then looks up each named region
 * once and keeps it in a read-only property, so menu code reads fields instead of repeating string
 * lookups. The base constructor must finish before the indexer calls in the body, since they read
 * from the loaded atlas. The atlas path comes from PathInfo.EncodeAtlasPath applied to "Menu".
 */
using Microsoft.Xna.Framework.Content;
using TinyEngine;

namespace NineWitches
{
	public sealed class MenuAtlas : Atlas
	{
		/// <summary>
		/// The base constructor runs first, so the atlas content is loaded before the indexer
		/// lookups below read from it.
		/// </summary>
		public MenuAtlas(ContentManager content)
			: base(content, PathInfo.EncodeAtlasPath("Menu"), false)
		{
			// Each lookup key must match the region name stored in the atlas exactly; the property
			// name on the left is only the C# handle for it.
			ActiveButtonContainer = this["ActiveButtonContainer"];
			Background = this["Background"];
			Beam = this["Beam"];
			ButtonGlow = this["ButtonGlow"];
			EarthIcon = this["EarthIcon"];
			GearIcon = this["GearIcon"];
			MenuOptionGlow = this["MenuOptionGlow"];
			CratesShadow = this["CratesShadow"];
			DevLogo = this["DevLogo"];
			GameLogo = this["GameLogo"];
			GameLogoChineseSimplified = this["GameLogoChineseSimplified"];
			GameLogoChineseTraditional = this["GameLogoChineseTraditional"];
			GamePad = this["GamePad"];
			InactiveButtonContainer = this["InactiveButtonContainer"];
			LargeCrate = this["LargeCrate"];
			// The key here is "MoonLight" with a capital L while the property is Moonlight, so
			// renaming the property must leave this key string unchanged.
			Moonlight = this["MoonLight"];
			OttoIcon = this["OttoIcon"];
			OuterSpace = this["OuterSpace"];
			PauseMenuBackground = this["PauseMenuBackground"];
			Prologue = this["Prologue"];
			PrologueChineseSimplified = this["PrologueChineseSimplified"];
			PrologueChineseTraditional = this["PrologueChineseTraditional"];
			PublisherLogo = this["PublisherLogo"];
			SmallCrate = this["SmallCrate"];
			WaterReflection = this["WaterReflection"];
		}

		/// <summary>
		/// Every image property has a private setter and is assigned only in the constructor above,
		/// so its value stays fixed for the lifetime of the atlas.
		/// </summary>
		public AtlasImage ActiveButtonContainer { get; private set; }

		public AtlasImage Background { get; private set; }

		public AtlasImage ButtonGlow { get; private set; }

		public AtlasImage Beam { get; private set; }

		public AtlasImage CratesShadow { get; private set; }

		public AtlasImage DevLogo { get; private set; }

		public AtlasImage EarthIcon { get; private set; }

		public AtlasImage GameLogo { get; private set; }

		public AtlasImage GameLogoChineseSimplified { get; private set; }

		public AtlasImage GameLogoChineseTraditional { get; private set; }

		public AtlasImage GamePad { get; private set; }

		public AtlasImage GearIcon { get; private set; }

		public AtlasImage InactiveButtonContainer { get; private set; }

		public AtlasImage LargeCrate { get; private set; }

		public AtlasImage MenuOptionGlow { get; private set; }

		public AtlasImage Moonlight { get; private set; }

		public AtlasImage OttoIcon { get; private set; }

		public AtlasImage OuterSpace { get; private set; }

		public AtlasImage PauseMenuBackground { get; private set; }

		public AtlasImage Prologue { get; private set; }

		public AtlasImage PrologueChineseSimplified { get; private set; }

		public AtlasImage PrologueChineseTraditional { get; private set; }

		public AtlasImage PublisherLogo { get; private set; }

		public AtlasImage SmallCrate { get; private set; }

		public AtlasImage WaterReflection { get; private set; }
	}
}
