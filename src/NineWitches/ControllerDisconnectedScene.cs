/*
 * Shows a "controller disconnected" message and waits for any connected gamepad to press Continue.
 * The pad that presses it becomes NWGame.PlayerIndex, and the scene pops itself. Layout is worked
 * out in OnLoadContent. The message sits at the screen center, both ornaments are placed from the
 * message's bounding box, and the akiro sprite is placed from the top ornament's box. For that
 * reason the message's font and scale have to be set before those boxes are read. Images and text
 * are drawn in separate sprite batches, and the button draws itself outside both.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NineWitches.UI;
using TinyEngine;
namespace NineWitches
{
    /// <summary>
    /// Represents a scene that appears when a game controller is disconnected.
    /// </summary>
    public sealed class ControllerDisconnectedScene : Scene
    {
        /// <summary>
        /// Static, so the binding is looked up once and shared by every instance of the scene.
        /// </summary>
        private static readonly InputBinding continueBinding = NWGame.GetInputBinding(GameInputBinding.Continue);
        /// <summary>
        /// Bottom pivot: the position given in OnLoadContent is where the sprite's bottom edge is
        /// anchored.
        /// </summary>
        private readonly ImageSprite akiro = new ImageSprite(NWGame.UIAtlas.AkiroLookingDown)
        {
            PivotOrigin = RectanglePoint.Bottom,
        };
        private readonly ImageSprite bottomOrnament = new ImageSprite(NWGame.UIAtlas.MessageBoxBottom)
        {
            Color = ColorPalette.MessageBoxOrnament,
            PivotOrigin = RectanglePoint.Top,
        };
        /// <summary>
        /// Anchored by its right-bottom corner; the constructor places that corner at index 2 of
        /// GameConfig.SafeAreaVertices.
        /// </summary>
        private readonly UIControlLabel button = UIControlLabel.CreateButton(GameInputBinding.Continue, RectanglePoint.RightBottom, true);
        private readonly TextSprite message = new TextSprite(SpriteFonts.Regular)
        {
            Color = ColorPalette.Text,
            LineSpacing = 65,
            MaximumWidth = 180,
            PivotOrigin = RectanglePoint.Middle,
            Position = GameConfig.VirtualCenter,
        };
        private readonly ImageSprite topOrnament = new ImageSprite(NWGame.UIAtlas.MessageBoxTop)
        {
            Color = ColorPalette.MessageBoxOrnament,
            PivotOrigin = RectanglePoint.Bottom,
        };

        public ControllerDisconnectedScene() : base(SceneSettings.Background | SceneSettings.PauseMusic)
        {
            // The sprite gets a key from EncodePlatformMessageKey rather than final wording.
            message.Text = TextRepositoryHelper.EncodePlatformMessageKey("ControllerDisconnected");
            button.Position = GameConfig.SafeAreaVertices[2];
        }

        protected override InputHandleResult OnHandleInput(GameTime gameTime)
        {
            // Every connected pad is scanned, not just the current NWGame.PlayerIndex, so any pad
            // can resume play. The first pad found pressing Continue wins.
            foreach (int index in InputEngine.FindConnectedGamePads())
            {
                // Entries of -1 are skipped before the cast to PlayerIndex.
                if (index != -1 && continueBinding.IsPressed((PlayerIndex)index))
                {
                    NWGame.PlayMenuSound(MenuSoundName.MenuSelection);
                    // The player is rebound to the pad that pressed Continue before the scene is
                    // popped.
                    NWGame.PlayerIndex = (PlayerIndex)index;
                    PopScene();
                    return InputHandleResult.Handled;
                }
            }
            return InputHandleResult.Unhandled;
        }

        protected override void OnDraw(GameTime gameTime)
        {
            base.OnDraw(gameTime);
            // Ornaments and the akiro sprite use point sampling, while the scaled text uses linear
            // sampling. That split is why there are two Begin/End pairs.
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            bottomOrnament.Draw(gameTime);
            topOrnament.Draw(gameTime);
            akiro.Draw(gameTime);
            SpriteBatchHelper.End();
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
            message.Draw(gameTime);
            SpriteBatchHelper.End();
            button.Draw(gameTime);
        }

        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            button.Font = SpriteFonts.Regular;
            message.Font = SpriteFonts.Regular;
            // The scale must be set before the BoundingBox reads below, because the ornament
            // positions depend on the scaled text size.
            message.Scale = ScaleInfo.MessageBoxText * SpriteFonts.ScaleFactor;
            // The bottom ornament sits 5 units below the message's bottom and the top ornament 4
            // units above its top. The akiro sprite is then placed 10 right and 2 up from the top
            // ornament's left-bottom corner.
            bottomOrnament.Position = message.BoundingBox.GetPoint(RectanglePoint.Bottom, 0, 5);
            topOrnament.Position = message.BoundingBox.GetPoint(RectanglePoint.Top, 0, -4);
            akiro.Position = topOrnament.BoundingBox.GetPoint(RectanglePoint.LeftBottom, 10, -2);
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            button.Update(gameTime);
            message.Update(gameTime);
        }
    }
}
