using System;

using Microsoft.Xna.Framework;

using TinyEngine;

namespace NineWitches.Effects {

    /// <summary>
    /// The interaction frame helps the player to instantly see the surrounding things they can interact with
    /// using the 'Action' button (by default the letter 'X').
    /// </summary>
    public static class InteractionFrame {

        private static Color color = Color.White;
        /// <summary>
        /// The frame blinks between full color and 60% of it, 300 ms each way, repeating forever.
        /// </summary>
        private static readonly ColorTween colorTween = ColorTween.StartNew(TweenStyle.Linear, ColorPalette.InteractionFrame, ColorPalette.InteractionFrame * endColorAlphaFactor, 300, -1);
        /// <summary>
        /// The tween above uses this constant during static initialization; it still reads 0.6
        /// because a const is inlined, not a field set in order.
        /// </summary>
        private const float endColorAlphaFactor = 0.6f;
        private static readonly ImageSprite[] marks = new ImageSprite[] {
            new ImageSprite(NWGame.UIAtlas.InteractionFrame[0]),
            new ImageSprite(NWGame.UIAtlas.InteractionFrame[1]) { PivotOrigin = RectanglePoint.RightTop },
            new ImageSprite(NWGame.UIAtlas.InteractionFrame[2]) { PivotOrigin = RectanglePoint.RightBottom },
            new ImageSprite(NWGame.UIAtlas.InteractionFrame[3]) { PivotOrigin = RectanglePoint.LeftBottom },
        };

        /// <summary>
        /// Gets or sets the color of the interaction frame marks.
        /// </summary>
        public static Color Color {
            get => color;
            set {
                // The blink restarts only when the color changes, so setting the same color each
                // frame doesn't reset the animation.
                if (value != color) {
                    color = value;
                    colorTween.Start(TweenStyle.Linear, value, value * endColorAlphaFactor, 300, -1);
                }
            }
        }

        /// <summary>
        /// Display the interaction frame to indicate the player they can interact with the things 
        /// around the avatar.
        /// </summary>
        /// <param name="gameTime">The time elapsed since the previous drawing.</param>
        public static void Draw(GameTime gameTime, RectangleF bounds) {
            // Each corner mark sits one unit outside the bounds, and its pivot puts its corner at
            // that point.
            const int padding = 1;
            marks[0].Position = bounds.GetPoint(RectanglePoint.LeftTop, -padding, -padding);
            marks[1].Position = bounds.GetPoint(RectanglePoint.RightTop, padding, -padding);
            marks[2].Position = bounds.GetPoint(RectanglePoint.RightBottom, padding, padding);
            marks[3].Position = bounds.GetPoint(RectanglePoint.LeftBottom, -padding, padding);
            for (var i = 0; i < marks.Length; i++) {
                marks[i].Color = colorTween.CurrentValue;
                marks[i].Draw(gameTime);
            }
        }

        /// <summary>
        /// Makes the smooth blinking animation appear, by updating the tween that changes the color of the four
        /// sprites of the frame marks.
        /// </summary>
        /// <param name="gameTime">The time elapsed since the previous drawing.</param>
        public static void Update(GameTime gameTime) {
            colorTween.Update(gameTime);
        }
    }
}
