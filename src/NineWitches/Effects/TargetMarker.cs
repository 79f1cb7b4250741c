/*
 * Draws a marker image in one of three sizes whose colour keeps fading between the given colour
 * and half of it, while its scale pulses between 1 and 0.8.
 */
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.Effects
{
    public sealed class TargetMarker : GameObject
    {
        private MarkerSize size;
        private readonly ColorTween colorTween = new ColorTween();
        private readonly ImageSprite image = new ImageSprite()
        {
            PivotOrigin = RectanglePoint.Middle
        };
        /// <summary>
        /// Invalidate is called directly because the Size setter reloads the image only when the
        /// value changes.
        /// </summary>
        public TargetMarker(Color color)
        {
            Color = color;
            Size = MarkerSize.Small;
            Invalidate();
            image.Tweens.ScaleTween = Vector2Tween.StartNew(TweenStyle.Linear, Vector2.One, Vector2.One * 0.8f, 100, -1);
        }
        private void Invalidate()
        {
            // Any size other than Small or Medium uses the large image.
            image.Image = size switch
            {
                MarkerSize.Small => NWGame.EnvironmentAtlas.TargetMarkerSmall,
                MarkerSize.Medium => NWGame.EnvironmentAtlas.TargetMarkerMedium,
                _ => NWGame.EnvironmentAtlas.TargetMarkerLarge
            };
        }
        protected override void OnDraw(GameTime gameTime) => image.Draw(gameTime);
        protected override void OnUpdate(GameTime gameTime) => image.Update(gameTime);
        #region Properties
        public Color Color
        {
            // Returns the colour last set, not the pulsing current colour.
            get => colorTween.StartValue;
            set
            {
                // Setting a new colour restarts the pulse from that colour down to half of it.
                if (value != colorTween.CurrentValue)
                {
                    colorTween.Start(TweenStyle.Linear, value, value * 0.5f, 150, -1);
                    image.Tweens.ColorTween = colorTween;
                }
            }
        }
        public Vector2 Position
        {
            get => image.Position;
            set => image.Position = value;
        }
        public MarkerSize Size
        {
            get => size;
            set
            {
                if (value != size)
                {
                    size = value;
                    Invalidate();
                }
            }
        }
        #endregion
    }
}
