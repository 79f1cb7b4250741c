using System.Collections.Generic;
using System.Globalization;

using Microsoft.Xna.Framework;

using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Effects {
    /// <summary>
    /// A generic shadow effect showing under things that are on the ground.
    /// </summary>
    internal static class ShadowSpotEffect {

        private const int MinShadowSize = 3;
        private const int MaxShadowSize = 20;
        private static readonly List<ImageSprite> shadows;

        static ShadowSpotEffect() {
            shadows = new List<ImageSprite>();
            // Images "Shadow3", "Shadow4" and on load until one is missing, so list index 0 holds
            // size 3.
            int i = 3;
            while (true) {
                AtlasImage image = NWGame.EnvironmentAtlas.GetImage("Shadow" + i.ToString(CultureInfo.InvariantCulture));
                if (image == null) {
                    break;
                }
                i += 1;
                shadows.Add(new ImageSprite(image) { PivotOrigin = RectanglePoint.Middle });
            }
        }

        /// <summary>
        /// Draws a shadow under the emitter, as long as its shadow size is between
        /// <see cref="MinShadowSize"/> and <see cref="MaxShadowSize"/>.
        /// </summary>
        /// <param name="gameTime">The current <see cref="GameTime"/>.</param>
        /// <param name="emitter">The thing on which this effect is drawn.</param>
        /// <param name="color">The shadow color.</param>
        public static void Draw(GameTime gameTime, Thing25D emitter, Color color) {
            // Sizes outside 3 to 20 draw nothing.
            if (!GameHelper.IsBetween(emitter.ShadowSize, MinShadowSize, MaxShadowSize)) {
                return;
            }
            // Index is the size minus 3, so size 3 maps to index 0 and size 20 to 17; this relies
            // on all 18 images existing.
            var sprite = shadows[emitter.ShadowSize - MinShadowSize];
            sprite.Position = emitter.Position + emitter.ShadowOffset;
            sprite.Color = color;
            if (emitter.IsFacingLeft) {
                // When facing left an odd width rounds the center the other way, so the shadow
                // moves one unit right to stay under the sprite.
                if (GameHelper.IsOddNumber(emitter.BoundingBox.Width)) {
                    sprite.PositionX += 1;
                }
            }
            // Altitude is added to Y, moving the shadow down by the emitter's altitude.
            sprite.PositionY += emitter.Altitude;
            sprite.Draw(gameTime);
        }
    }
}
