using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;


namespace NineWitches.Environment
{
    /// <summary>
    /// Represents an environment water for any location.
    /// </summary>
    public sealed class LocationWater : GameObject
    {
        #region Read-only fields

        /// <summary>
        /// Moves the foam sprite vertically; it is only started for non-daylight water.
        /// </summary>
        private readonly FloatTween foamYTween = new FloatTween();

        /// <summary>
        /// Loaded once per instance at construction, so TinyGame.Instance must already exist when
        /// this object is created.
        /// </summary>
        private readonly Effect waterEffect = TinyGame.Instance.Content.Load<Effect>("Effects/Water");

        private readonly FloatTween magnitudeTween = new FloatTween();
        private readonly FloatTween scaleXTween = new FloatTween();
        private readonly FloatTween scaleYTween = new FloatTween();

        #endregion

        #region Fields

        private WaterKind waterKind;

        #endregion

        #region Constructors

        public LocationWater()
        {
            Foam.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, Color.White * 0.6F, Color.White * 0.2F, 2000, -1);
        }

        #endregion

        #region Methods

        #region Private methods

        /// <summary>
        /// Invalidates this water and updates the water effect.
        /// </summary>
        private void Invalidate()
        {
            // Each call restarts the tweens from their start values, so assigning the same Kind
            // again resets the animation.
            switch (Kind)
            {
                case WaterKind.Distant:
                    // Distant water uses a smaller scaleX range (2 to 5) and leaves the foam
                    // still.
                    magnitudeTween.Start(TweenStyle.Linear, 0.003F, 0.004F, 10000, -1);
                    scaleXTween.Start(TweenStyle.Linear, 2, 5, 10000, -1);
                    scaleYTween.Start(TweenStyle.Linear, 5, 10, 16000, -1);
                    break;
                default:
                    foamYTween.Start(TweenStyle.QuadraticEaseInOut, 0, -1, 1000, -1);
                    magnitudeTween.Start(TweenStyle.Linear, 0.003F, 0.004F, 10000, -1);
                    scaleXTween.Start(TweenStyle.Linear, 5, 30, 10000, -1);
                    scaleYTween.Start(TweenStyle.Linear, 5, 10, 6000, -1);
                    break;
            }
        }

        #endregion

        #region Protected methods

        protected override void OnDraw(GameTime gameTime)
        {
            // Foam mode draws only the foam; otherwise the shaded water is drawn only if it has an
            // image.
            if (RenderMode == WaterRenderMode.Foam) Foam.Draw(gameTime);
            else if (Water.Image != null)
            {
                SpriteBatchHelper.Begin(SpriteBatchCamera.Room, SamplerState.PointClamp, BlendState.AlphaBlend, waterEffect);
                // Parameters are set after Begin but before Draw; the batch does not flush until
                // End, so these values apply to the water.
                waterEffect.Parameters["magnitude"].SetValue(magnitudeTween.CurrentValue);
                waterEffect.Parameters["scaleX"].SetValue(scaleXTween.CurrentValue);
                waterEffect.Parameters["scaleY"].SetValue(scaleYTween.CurrentValue);
                Water.Draw(gameTime);
                TinyGame.Instance.SpriteBatch.End();
            }
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            Foam.Update(gameTime);
            foamYTween.Update(gameTime);
            magnitudeTween.Update(gameTime);
            scaleXTween.Update(gameTime);
            scaleYTween.Update(gameTime);
            // Set after the tween update so the foam follows this frame's value; the value is
            // absolute, so a Y set anywhere else is overwritten each frame.
            Foam.PositionY = foamYTween.CurrentValue;
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Gets the <see cref="ImageSprite"/> object for the water foam of this location.
        /// </summary>
        public ImageSprite Foam { get; } = new ImageSprite();

        /// <summary>
        /// Gets the <see cref="ImageSprite"/> object for the water of this location.
        /// </summary>
        public ImageSprite Water { get; } = new ImageSprite();

        /// <summary>
        /// Gets or sets the kind of the water in this location.
        /// </summary>
        public WaterKind Kind
        {
            get => waterKind;
            set
            {
                waterKind = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the render mode.
        /// </summary>
        public WaterRenderMode RenderMode { get; set; }
        #endregion
    }
}
