/*
 * Shows one line of subtitle text, centred 10 units above the bottom of the safe area in the
 * highlight colour. Each Show fades the text in from transparent over tweenDuration milliseconds.
 * The subtitle counts as visible exactly while its sprite holds text, so Hide only clears the
 * text. When showInterval is positive, OnUpdate counts it down and hides the subtitle at zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches.UI
{
    public sealed class UISubtitle : UIComponent
    {
        private readonly ColorTween textColorTween = new ColorTween();
        /// <summary>
        /// The text is pivoted at its bottom edge, so it grows upward from the fixed anchor.
        /// </summary>
        private readonly TextSprite textSprite = new TextSprite(SpriteFonts.Outlined)
        {
            IsLocalizable = true,
            MaximumWidth = 192,
            PivotOrigin = RectanglePoint.Bottom,
        };

        /// <summary>
        /// Countdown in milliseconds. Zero or less means no automatic hide.
        /// </summary>
        private int showInterval;

        /// <summary>
        /// Length of the fade-in, in milliseconds.
        /// </summary>
        private const int tweenDuration = 500;

        protected override void OnDraw(GameTime gameTime)
        {
            if (!this.IsVisible)
            {
                return;
            }

            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
            textSprite.Draw(gameTime);
            SpriteBatchHelper.End();
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            if (showInterval > 0)
            {
                showInterval -= gameTime.ElapsedGameTime.Milliseconds;

                if (showInterval <= 0)
                {
                    Hide();
                }
            }

            textSprite.Update(gameTime);
        }

        public override bool CanDraw
        {
            get { return this.IsVisible; }
        }

        public void Hide()
        {
            textSprite.Text = null;
        }

        public bool IsVisible
        {
            // Visibility follows the text content, so setting null or empty text hides the
            // subtitle.
            get { return !textSprite.IsEmpty; }
        }

        public void Show(string text)
        {
            // Position, scale and colour are reapplied on every Show, so a font scale change takes
            // effect from the next subtitle.
            textSprite.Color = ColorPalette.HighlightedText;
            textSprite.Position = GameConfig.SafeArea.GetPoint(RectanglePoint.Bottom, 0, -10);
            textSprite.Scale = ScaleInfo.SubtitleText * SpriteFonts.ScaleFactor;
            textSprite.Text = text;

            // Fades up to the colour set just above, ending on the highlight colour.
            textColorTween.Start(TweenStyle.Linear, Color.Transparent, textSprite.Color, tweenDuration);
            textSprite.Tweens.ColorTween = textColorTween;
        }
    }
}
