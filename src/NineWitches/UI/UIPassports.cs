/*
 * Shows a passport closeup image with two numbers from the session printed on it. The number
 * sprites are built in the constructor, and their text, rotation and position are set in
 * OnLoadContent. OnDraw draws the image with point sampling and the rotated numbers with linear
 * sampling before drawing the base scene.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Globalization;
using TinyEngine;

namespace NineWitches.UI
{
    public sealed class UIPassports : HUDScene
    {
        private readonly ImageSprite image = new ImageSprite(NWGame.UIAtlas.PassportsCloseUp);
        private readonly TextSprite leftNumber;
        private readonly TextSprite rightNumber;

        /// <summary>
        /// Closes on the Close binding and pauses the scene, with closeup and background flags.
        /// </summary>
        public UIPassports()
            : base(GameInputBinding.Close, HUDSceneSettings.PauseScene | HUDSceneSettings.Closeup | HUDSceneSettings.Background)
        {
            leftNumber = CreateText();
            rightNumber = CreateText();
        }

        private static TextSprite CreateText()
        {
            var textSprite = new TextSprite(SpriteFonts.Regular)
            {
                Color = ColorPalette.PassportText,
                IsLocalizable = false,
                PivotOrigin = RectanglePoint.Bottom,
                Scale = ScaleInfo.PassportNumberText * SpriteFonts.ScaleFactor,
                Spacing = 9
            };

            if (SpriteFonts.CurrentSet == FontSet.Chinese)
            {
                // Chinese fonts shrink the spacing from 9 to 2.7.
                textSprite.Spacing *= 0.3f;
            }

            return textSprite;
        }

        protected override void OnDraw(GameTime gameTime)
        {
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            image.Draw(gameTime);
            SpriteBatchHelper.End();

            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
            leftNumber.Draw(gameTime);
            rightNumber.Draw(gameTime);
            SpriteBatchHelper.End();

            base.OnDraw(gameTime);
        }

        /// <summary>
        /// The numbers are read when the scene loads, so they reflect the session at the time it is
        /// pushed.
        /// </summary>
        protected override void OnLoadContent()
        {
            leftNumber.Text = NWGame.Session.Passports.ProfessorNumber.ToString(CultureInfo.InvariantCulture);
            rightNumber.Text = NWGame.Session.Passports.AkiroNumber.ToString(CultureInfo.InvariantCulture);
            // The numbers are tilted, the left one to 355 degrees and the right one to 9 degrees.
            leftNumber.Degrees = 355;
            rightNumber.Degrees = 9;
            leftNumber.Position = new Vector2(152, 149.5f);
            rightNumber.Position = new Vector2(238, 139.5f);

            if (SpriteFonts.CurrentSet != FontSet.Chinese)
            {
                // Fonts other than Chinese move down one pixel, to 150.5 and 140.5.
                leftNumber.PositionY += 1;
                rightNumber.PositionY += 1;
            }

            base.OnLoadContent();

            SoundHelper.Play(SoundCueName.ItemOut);
        }
    }
}
