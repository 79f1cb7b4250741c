using Microsoft.Xna.Framework;
using TinyEngine;


namespace NineWitches.Environment
{
    /// <summary>
    /// Represents the dark moon. The dark moon is a phase of the Moon when it is new, for a specified curse.
    /// </summary>
    public sealed class DarkMoon : GameObject
    {
        #region Read-only fields

        /// <summary>
        /// Middle pivot so Position is the moon's centre and the sparkle offset is measured from
        /// the bounding box.
        /// </summary>
        private readonly ImageSprite darkMoon = new ImageSprite(NWGame.EnvironmentAtlas.DarkMoon) { PivotOrigin = RectanglePoint.Middle };

        private readonly ImageSprite sparkle = new ImageSprite(NWGame.EnvironmentAtlas.SparkLarge) { PivotOrigin = RectanglePoint.Middle };

        #endregion

        #region Constructors

        public DarkMoon()
        {
            ColorTween tween = new ColorTween();
            // The sparkle pulses between 60% and 30% white forever (-1 repeat).
            tween.Start(TweenStyle.Linear, Color.White * 0.6F, Color.White * 0.3F, 2000, -1);
            sparkle.Tweens.ColorTween = tween;
        }

        #endregion

        #region Methods

        #region Protected methods

        protected override void OnDraw(GameTime gameTime)
        {
            darkMoon.Draw(gameTime);
            // The sparkle shows only when the moon is not tweening or when its last fade ends
            // transparent, that is, fading out.
            if (darkMoon.Tweens.ColorTween == null || darkMoon.Tweens.ColorTween.EndValue == Color.Transparent)
                sparkle.Draw(gameTime);
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            darkMoon.Update(gameTime);
            sparkle.Update(gameTime);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Fades the dark moon in.
        /// </summary>
        public void FadeIn()
        {
            // FadeIn replaces any running fade, so IsFading stays true until the tween is cleared
            // elsewhere.
            darkMoon.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, Color.Transparent, Color.White, 5000);
        }

        /// <summary>
        /// Fades the dark moon out.
        /// </summary>
        public void FadeOut()
        {
            darkMoon.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, Color.White, Color.Transparent, 10000);
            // The sparkle fades from its current pulse colour, so no visible jump happens when the
            // fade starts.
            sparkle.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.CubicEaseIn, sparkle.Color, Color.Transparent, 10000);
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Indicates whether the moon is fading.
        /// </summary>
        public bool IsFading => darkMoon.Tweens.ColorTween != null;


        /// <summary>
        /// Gets or sets the position of the dark moon.
        /// </summary>
        public Vector2 Position
        {
            get => darkMoon.Position;
            set
            {
                darkMoon.Position = value;
                // The sparkle is placed from the bounding box after the moon has moved, so this
                // assignment order must be kept.
                sparkle.Position = darkMoon.BoundingBox.GetPoint(RectanglePoint.LeftTop, 3, 22);
            }
        }

        #endregion
    }
}
