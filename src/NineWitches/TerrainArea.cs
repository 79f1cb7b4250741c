/*
 * A named polygon area tagged with a terrain kind, from which its footstep particle color and
 * sound cue are derived once at construction, plus a movement speed factor.
 */
using Microsoft.Xna.Framework;
using SylaTo;
using TinyEngine;

namespace NineWitches
{
    public sealed class TerrainArea : Area
    {
        public bool IsEnabled { get; set; } = true;
        public float MoveSpeedFactor { get; private set; } = 1f;

        public TerrainArea(string name, TerrainKind terrainKind, float moveSpeedFactor, params Vector2[] vertices)
            : base(name, vertices)
        {
            TerrainKind = terrainKind;
            MoveSpeedFactor = moveSpeedFactor;

            ParticleColor = ColorPalette.GetTerrainParticleColor(terrainKind);
            // The cue is named after the kind, e.g. WaterPuddle gives FootstepsWaterPuddle; None
            // gets no cue.
            SoundCue = terrainKind == TerrainKind.None ? null : SoundHelper.GetSoundCue("Footsteps" + terrainKind.ToString());
        }

        public bool AlwaysSpawnParticles
        {
            get
            {
                // Only the three liquid kinds always spawn particles.
                return IsLiquid;
            }
        }

        public bool IsLiquid
        {
            get
            {
                return TerrainKind == TerrainKind.Piss || TerrainKind == TerrainKind.Vomit || TerrainKind == TerrainKind.WaterPuddle;
            }
        }

        public Color ParticleColor { get; private set; }
        public SoundCue SoundCue { get; private set; }
        public TerrainKind TerrainKind { get; private set; }
    }
}
