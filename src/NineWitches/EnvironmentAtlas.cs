/*
 * Loads the environment sprite atlas and resolves every image the game draws from it into named
 * properties, once, in the constructor. Single images are looked up by name. Numbered variants
 * such as the dust, smoke or rain frames are gathered into read-only collections, so callers can
 * pick a variant by index without repeating name lookups. The properties have private setters and
 * are assigned only here, so the set is fixed after construction.
 */
using Microsoft.Xna.Framework.Content;
using System.Collections.ObjectModel;
using TinyEngine;

namespace NineWitches
{
	public sealed class EnvironmentAtlas : Atlas
	{
		/// <summary>
		/// The atlas path is built from the plain name "Environment" through PathInfo rather than
		/// passed as a raw path. All lookups below run after the base constructor has finished.
		/// </summary>
		public EnvironmentAtlas(ContentManager content) : base(content, PathInfo.EncodeAtlasPath("Environment"), false)
		{
			// Each variant list passes its numbered images in ascending order, so index 0 holds
			// variant 1. A new variant only needs its name added here, while a new single image
			// needs both a property and an assignment.
			AirDustParticles = CreateReadOnlyCollection(this["AirDustParticle1"], this["AirDustParticle2"], this["AirDustParticle3"], this["AirDustParticle4"]);
			AstralParticles = CreateReadOnlyCollection(this["AstralParticle1"], this["AstralParticle2"], this["AstralParticle3"]);
			BulletTrail = this["BulletTrail"];
			CigaretteSmokeParticles = CreateReadOnlyCollection(this["CigaretteSmokeParticle1"], this["CigaretteSmokeParticle2"], this["CigaretteSmokeParticle3"]);
			ConfettiParticles = CreateReadOnlyCollection(this["Confetti1"], this["Confetti2"], this["Confetti3"], this["Confetti4"], this["Confetti5"]);
			DarkMoon = this["DarkMoon"];
			DarkParticles = CreateReadOnlyCollection(this["DarkParticle1"], this["DarkParticle2"], this["DarkParticle3"], this["DarkParticle4"]);
			DizzyParticle = this["DizzyParticle"];
			FleshImpacts = CreateReadOnlyCollection(this["FleshImpact1"], this["FleshImpact2"], this["FleshImpact3"]);
			FloorDustParticles = CreateReadOnlyCollection(this["FloorDustParticle1"], this["FloorDustParticle2"], this["FloorDustParticle3"], this["FloorDustParticle4"]);
			HellParticles = CreateReadOnlyCollection(this["HellParticle1"], this["HellParticle2"], this["HellParticle3"]);
			HereafterLight = this["HereafterLight"];
			HoleParticles = CreateReadOnlyCollection(this["HoleParticle1"], this["HoleParticle2"], this["HoleParticle3"]);
			MiniatureShadow = this["MiniatureShadow"];
			MiniTractorBeam = this["MiniTractorBeam"];
			Moon = this["Moon"];
			PerceptionAura = this["PerceptionAura"];
			Pixel = this["Pixel"];
			ProfessorSoulParticle = this["ProfessorSoulParticle"];
			// The rain drop names use two-digit numbers, unlike the other variant lists, so the
			// next drop would be named RainDrop06.
			RainDrops = CreateReadOnlyCollection(this["RainDrop01"], this["RainDrop02"], this["RainDrop03"], this["RainDrop04"], this["RainDrop05"]);
			Shell = this["Shell"];
			SkullParticles = CreateReadOnlyCollection(this["SkullParticle1"], this["SkullParticle2"]);
			Sky = this["Sky"];
			SparkLarge = this["SparkLarge"];
			StarBig = this["StarBig"];
			StarSmall = this["StarSmall"];
			// The three target marker sizes are separate properties rather than a collection, so
			// callers choose a size by name instead of by index.
			TargetMarkerSmall = this["TargetMarkerSmall"];
			TargetMarkerMedium = this["TargetMarkerMedium"];
			TargetMarkerLarge = this["TargetMarkerLarge"];
			TractorBeam = this["TractorBeam"];
			Water = this["Water"];
			WheelchairWheel = this["WheelchairWheel"];
		}

		/// <summary>
		/// Four dust variants at indexes 0 to 3; a random pick bounded by Count stays valid if the
		/// constructor list grows.
		/// </summary>
		public ReadOnlyCollection<AtlasImage> AirDustParticles { get; private set; }

		public ReadOnlyCollection<AtlasImage> AstralParticles { get; private set; }

		public AtlasImage BulletTrail { get; private set; }

		public ReadOnlyCollection<AtlasImage> CigaretteSmokeParticles { get; private set; }

		public ReadOnlyCollection<AtlasImage> ConfettiParticles { get; private set; }

		public ReadOnlyCollection<AtlasImage> DarkParticles { get; private set; }

		public AtlasImage DizzyParticle { get; private set; }

		public AtlasImage DarkMoon { get; private set; }

		public ReadOnlyCollection<AtlasImage> FleshImpacts { get; private set; }

		public ReadOnlyCollection<AtlasImage> FloorDustParticles { get; private set; }

		public ReadOnlyCollection<AtlasImage> HellParticles { get; private set; }

		public ReadOnlyCollection<AtlasImage> HoleParticles { get; private set; }

		public AtlasImage HereafterLight { get; private set; }

		public AtlasImage MiniatureShadow { get; private set; }

		public AtlasImage MiniTractorBeam { get; private set; }

		public AtlasImage Moon { get; private set; }

		public AtlasImage PerceptionAura { get; private set; }

		public AtlasImage Pixel { get; private set; }

		public AtlasImage ProfessorSoulParticle { get; private set; }

		public ReadOnlyCollection<AtlasImage> RainDrops { get; private set; }

		public AtlasImage Shell { get; private set; }

		public ReadOnlyCollection<AtlasImage> SkullParticles { get; private set; }

		public AtlasImage Sky { get; private set; }

		public AtlasImage SparkLarge { get; private set; }

		public AtlasImage StarBig { get; private set; }

		public AtlasImage StarSmall { get; private set; }

		public AtlasImage TargetMarkerSmall { get; private set; }
		public AtlasImage TargetMarkerMedium { get; private set; }
		public AtlasImage TargetMarkerLarge { get; private set; }

		public AtlasImage TractorBeam { get; private set; }

		public AtlasImage Water { get; private set; }

		public AtlasImage WheelchairWheel { get; private set; }
	}
}
