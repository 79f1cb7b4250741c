/*
 * A bottom-right help box with three input hints (move, select and back). The hints are stacked
 * upward from the safe area's right-bottom corner. Draw, invalidate and update calls are forwarded
 * to each label.
 */
using Microsoft.Xna.Framework;
using NineWitches.UI;
using TinyEngine;
namespace NineWitches
{
    /// <summary>
    /// Represents the menu help box.
    /// </summary>
    internal sealed class UIMenuHelp : UIComponent
    {
        private readonly UIMenuControl backLabel = new UIMenuControl(GameInputBinding.MenuBack, RectanglePoint.RightBottom, "Menu.Navigation.Back");
        private readonly UIMenuControl navigationLabel = new UIMenuControl(GameInputBinding.MenuNavigation, RectanglePoint.RightBottom, "Menu.Navigation.Move");
        private readonly UIMenuControl selectLabel = new UIMenuControl(GameInputBinding.MenuAccept, RectanglePoint.RightBottom, "Menu.Navigation.Select");

        internal UIMenuHelp()
        {
            // Each offset is measured from the corner, not from the label below. With 16-unit-high
            // images, back sits at 0, select at -17 (16 + 1) and navigation at -25 (16 + 9).
            // Navigation is not shifted 1 left like the other two.
            backLabel.Position = GameConfig.SafeArea.GetPoint(RectanglePoint.RightBottom, -1, 0);
            selectLabel.Position = GameConfig.SafeArea.GetPoint(RectanglePoint.RightBottom, -1, -backLabel.ImageBoundingBox.Height - 1);
            navigationLabel.Position = GameConfig.SafeArea.GetPoint(RectanglePoint.RightBottom, 0, -selectLabel.ImageBoundingBox.Height - 9);
        }

        protected override void OnDraw(GameTime gameTime)
        {
            base.OnDraw(gameTime);
            navigationLabel.Draw(gameTime);
            selectLabel.Draw(gameTime);
            backLabel.Draw(gameTime);
        }

        protected override void OnInvalidate()
        {
            base.OnInvalidate();
            // Invalidation is passed on so each label can refresh its own layout.
            backLabel.Invalidate();
            selectLabel.Invalidate();
            navigationLabel.Invalidate();
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            selectLabel.Update(gameTime);
            backLabel.Update(gameTime);
            navigationLabel.Update(gameTime);
        }
    }
}
