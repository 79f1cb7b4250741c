/*
 * Shows a single atlas image in the middle of the virtual screen as a closeup scene that pauses
 * the game, with the base scene drawn over it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches.UI
{
    public sealed class UICloseupImageScene : HUDScene
    {
        private readonly ImageSprite imageSprite = new ImageSprite
        {
            PivotOrigin = RectanglePoint.Middle,
            Position = GameConfig.VirtualCenter
        };

        /// <summary>
        /// Closes on the Back binding and pauses the underlying scene.
        /// </summary>
        public UICloseupImageScene()
            : base(GameInputBinding.Back, HUDSceneSettings.PauseScene | HUDSceneSettings.Closeup)
        {
        }

        protected override void OnDraw(GameTime gameTime)
        {
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            imageSprite.Draw(gameTime);
            SpriteBatchHelper.End();
            // The base scene is drawn after the image, so it appears on top.
            base.OnDraw(gameTime);
        }

        public AtlasImage Image
        {
            get => imageSprite.Image;
            set => imageSprite.Image = value;
        }
    }
}
