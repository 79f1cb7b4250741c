using Microsoft.Xna.Framework.Graphics;
using NineWitches.UI;
using TinyEngine;

namespace NineWitches
{
    /// <summary>
    /// Contains a collection of helper methods to assist drawing and managing menu's components.
    /// </summary>
    public static class MenuUtils
    {
        /// <summary>
        /// Creates a text sprite that shows the version information of the game.
        /// </summary>
        /// <param name="pivotOrigin">A value that indicates where the origin of the text is.</param>
        public static TextSprite CreateVersionInfoText(RectanglePoint pivotOrigin)
        {
            // Dimmed to 60% and not localized; placed at the safe area point that matches its own
            // pivot.
            var textSprite = new TextSprite(SpriteFonts.Regular)
            {
                Color = ColorPalette.Text * 0.6f,
                IsLocalizable = false,
                PivotOrigin = pivotOrigin,
                Position = GameConfig.SafeArea.GetPoint(pivotOrigin),
                Scale = ScaleInfo.TextTiny * SpriteFonts.ScaleFactor,
                Text = GameConfig.GetVersionInfo()
            };

            if (SpriteFonts.CurrentSet == FontSet.Chinese)
            {
                // Chinese glyphs are shrunk to three quarters of the usual tiny scale.
                textSprite.Scale = textSprite.Scale * 0.75f;
            }

            return textSprite;
        }
    }
}
