/*
 * A two-hint help box for the option menu, with move and select stacked up from the safe area's
 * right-bottom corner. With 16-unit images, select sits 5 above the corner and navigation 22 above
 * it (16 + 6).
 */
using Microsoft.Xna.Framework;
using NineWitches.UI;
using TinyEngine;
namespace NineWitches
{
    /// <summary>
    /// Represents the option menu help box.
    /// </summary>
    internal sealed class UIOptionMenuHelp : GameObject
    {
        private readonly UIMenuControl navigationLabel = new UIMenuControl(GameInputBinding.OptionMenuNavigation, RectanglePoint.RightBottom, "OptionMenu.Move");
        private readonly UIMenuControl selectLabel = new UIMenuControl(GameInputBinding.MenuAccept, RectanglePoint.RightBottom, "OptionMenu.Select");

        internal UIOptionMenuHelp()
        {
            // Select is shifted 1 left and 5 up; navigation stays on the corner's X.
            selectLabel.Position = GameConfig.SafeArea.GetPoint(RectanglePoint.RightBottom, -1, -5);
            navigationLabel.Position = GameConfig.SafeArea.GetPoint(RectanglePoint.RightBottom, 0, -selectLabel.ImageBoundingBox.Height - 6);
        }

        protected override void OnDraw(GameTime gameTime)
        {
            base.OnDraw(gameTime);
            navigationLabel.Draw(gameTime);
            selectLabel.Draw(gameTime);
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            selectLabel.Update(gameTime);
            navigationLabel.Update(gameTime);
        }
    }
}
