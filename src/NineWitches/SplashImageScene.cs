using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches
{
    /// <summary>
    /// Represents a splash scene that has an image.
    /// </summary>
    public class SplashImageScene : SplashScene
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether this image is pixel image (true) or not (false).
        /// </summary>
        public bool IsPixelImage { get; set; }
        /// <summary>
        /// Gets the splash image.
        /// </summary>
        public ImageSprite Image { get; private set; } = new ImageSprite { PivotOrigin = RectanglePoint.Middle };

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of SplashImageScene.
        /// </summary>
        /// <param name="atlasImage">The atlas image.</param>
        /// <param name="imagePosition">The image position.</param>
        /// <param name="imageScale">The image scale.</param>
        public SplashImageScene(AtlasImage atlasImage, Vector2 imagePosition, float imageScale)
            : this(atlasImage, imagePosition, imageScale, RectanglePoint.Middle)
        {

        }

        /// <summary>
        /// Creates an instance of SplashImageScene.
        /// </summary>
        /// <param name="atlasImage">The atlas image.</param>
        /// <param name="imagePosition">The image position.</param>
        /// <param name="imageScale">The image scale.</param>
        /// <param name="imagePivotOrigin">The image pivot origin.</param>
        public SplashImageScene(AtlasImage atlasImage, Vector2 imagePosition, float imageScale, RectanglePoint imagePivotOrigin)
        {
            // The image is set up here; subclasses read Image.BoundingBox later, so it must be
            // positioned before load.
            Image.Image = atlasImage;
            Image.Position = imagePosition;
            Image.Scale = new Vector2(imageScale);
            Image.PivotOrigin = imagePivotOrigin;
            // Image splashes fade in 700 ms instead of the base 1000 ms.
            FadeDuration = 700;
        }

        #endregion

        protected override void OnDraw(GameTime gameTime)
        {
            base.OnDraw(gameTime);
            // Pixel art uses point sampling to keep edges hard; other images use linear sampling.
            if (IsPixelImage)
            {
                SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            }
            else
            {
                SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
            }
            Image.Draw(gameTime);
            SpriteBatchHelper.End();
        }

        protected override void OnDrawScreenTransition(GameTime gameTime)
        {
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            ScreenTransition.Draw(gameTime);
            SpriteBatchHelper.End();
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            Image.Update(gameTime);
        }
    }
}
