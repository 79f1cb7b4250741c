using System;
using System.Linq;

using Microsoft.Xna.Framework;

using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

using NineWitches.NPCs;

namespace NineWitches.Locations {
    /// <summary>
    /// Outdoor <see cref="Location"/>, to allow the spawning of worms or
    /// rain impacts, as well as some special properties for moons and Sky.
    /// </summary>
    [TinyEntity]
    public class OutdoorLocation : Location {

        private int elapsedRainImpactBurst;
        private const int rainImpactBurst = 10;
        private const int rainImpactBurstInterval = 400;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name for the new <see cref="OutdoorLocation"/>.</param>
        public OutdoorLocation(string name) : base(name) {
            AllowWorms = true;
        }

        private void UpdateRainImpacts(GameTime gameTime) {
            // Only the milliseconds part of the elapsed time is added, so a frame of one second or
            // longer contributes less than its real length.
            elapsedRainImpactBurst += gameTime.ElapsedGameTime.Milliseconds;
            if (elapsedRainImpactBurst < rainImpactBurstInterval) {
                return;
            }

            // With neither a walk area nor weather areas there is nowhere to splash; the timer is
            // left full, so this check repeats every update.
            if (!HasWalkArea && WeatherAreas.Count == 0) {
                return;
            }

            Area area = null;
            elapsedRainImpactBurst = 0;

            for (var i = 0; i < rainImpactBurst; i++) {

                // With a walk area, about half of the ten splashes in a burst go to it and the
                // rest to a random weather area.
                if (HasWalkArea && DiceBag.Dice10.Roll() < 5) {
                    area = WalkArea;
                } else if (WeatherAreas.Count > 0) {
                    // The upper bound passed is Count - 1, so which areas can be picked depends on
                    // whether RandomNext treats it as inclusive.
                    area = WeatherAreas[GameHelper.RandomNext(WeatherAreas.Count - 1)];
                }

                // A missing or empty area ends the whole burst, not only this splash.
                if (area == null || area.IsEmpty) {
                    return;
                }

                Rectangle intersection = Rectangle.Intersect(NWGame.Session.RoomCamera.BoundingBox.ToRectangle(), area.Polygon.AsRectangle);
                if (!intersection.IsEmpty) {
                    // Splashes appear only when the area overlaps the camera view; Pop may return
                    // null when the pool runs out, and that splash is skipped.
                    NWGame.Session.Environment.WaterImpacts.Pop()?.Show(area.Polygon.RandomPoint(), ColorPalette.RainImpact);
                }
            }
        }

        protected override void DrawSky(GameTime gameTime) {
            if (UseDefaultSky) {
                NWGame.Session.Environment.Sky.Draw(gameTime);
            }
        }

        protected override void DrawWeatherSurfaceEffects(GameTime gameTime) {
            NWGame.Session.Environment.WaterImpacts.Draw(gameTime);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="OutdoorLocation"/> has the moons hidden.
        /// </summary>
        [TinyProperty(CodingContext.RoomDeclaration)]
        public bool HideMoons { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="EnvironmentSky"/> should be drawn inside the <see cref="OutdoorLocation"/>.
        /// </summary>
        [TinyProperty(CodingContext.RoomDeclaration)]
        public bool UseDefaultSky { get; set; } = true;

        /// <summary>
        /// Load special moons and Sky parameters.
        /// </summary>
        /// <remarks>This method is automatically executed once when the <see cref="Room"/> becomes the current active <see cref="Room"/> in the <see cref="Game.Rooms"/> stack.</remarks>
        protected override void OnLoadContent() {
            base.OnLoadContent();
            NWGame.Session.Environment.Sky.HideMoons = HideMoons;
            NWGame.Session.Environment.WaterImpacts.ReleaseAll();
            // The timer starts full, so the first rain burst fires on the first rain update.
            elapsedRainImpactBurst = rainImpactBurstInterval;
        }

        protected override void OnUpdate(GameTime gameTime) {
            base.OnUpdate(gameTime);
            NWGame.Session.Environment.WaterImpacts.Update(gameTime);
            if (UseDefaultSky) {
                NWGame.Session?.Environment.Sky.Update(gameTime);
            }
            if (EnvironmentParticleKind == EnvironmentParticleKind.Rain) {
                UpdateRainImpacts(gameTime);
            }
        }
    }
}
