using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches.UI
{
    /// <summary>
    /// A single timed on-screen message with an optional icon to the left of its text, which fades
    /// in and out and is shown at the top or bottom of the safe area.
    /// </summary>
    public sealed class UIMessage : UIComponent
    {
        private const int tweenDuration = 500;
        private readonly TinyTimer autoHideTimer = new TinyTimer();
        private readonly ImageSprite icon = new ImageSprite
        {
            PivotOrigin = RectanglePoint.RightBottom
        };
        private readonly ColorTween iconColorTween = new ColorTween();
        private readonly FloatTween positionTween = new FloatTween();
        private readonly ImageSprite shade = new ImageSprite(NWGame.UIAtlas.BottomLayerShade)
        {
            PivotOrigin = RectanglePoint.Top,
            PositionX = GameConfig.VirtualCenter.X,
            PositionY = 140
        };
        private readonly ColorTween textColorTween = new ColorTween();
        private readonly TextSprite textSprite = new TextSprite(SpriteFonts.Outlined)
        {
            IsLocalizable = true,
            MaximumWidth = 192
        };

        private void HideCore()
        {
            // Clearing the text is what makes the message invisible, because IsVisible depends on
            // the text being empty.
            textSprite.Text = null;
            autoHideTimer.Stop();
        }

        #region Overrides

        protected override void OnDraw(GameTime gameTime)
        {
            if (!IsVisible)
                return;

            // Bottom messages get a shade behind them for contrast; the shade's color follows the
            // icon's fade each update.
            if (Alignment == UIMessageAlignment.Bottom)
            {
                SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
                shade.Draw(gameTime);
                shade.Draw(gameTime);
                SpriteBatchHelper.End();
            }

            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
            textSprite.Draw(gameTime);
            SpriteBatchHelper.End();

            if (icon.Image != null)
            {
                SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
                icon.Draw(gameTime);
                SpriteBatchHelper.End();
            }
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            if (autoHideTimer.IsRunning)
            {
                autoHideTimer.Update(gameTime);
                // The timer has just run out on this update, so the fade-out starts once rather
                // than on every frame.
                if (!autoHideTimer.IsRunning)
                    Hide(false);
            }

            textSprite.Update(gameTime);
            // The icon is pinned 2 units left of the text's left edge every frame, so it follows
            // the text's slide-in tween.
            icon.Position = textSprite.BoundingBox.GetPoint(RectanglePoint.Left, -2f, 0f);
            icon.Update(gameTime);
            shade.Color = icon.Color;
        }

        #endregion

        /// <summary>
        /// Gets or sets the alignment of the message.
        /// </summary>
        /// <value>The alignment.</value>
        public UIMessageAlignment Alignment { get; set; }

        /// <summary>
        /// Hides the current message, tweening it if necessary.
        /// </summary>
        /// <param name="immediate"><c>true</c> to hide the message immediately; <c>false</c> to use a tween.</param>
        public void Hide(bool immediate)
        {
            if (immediate)
                HideCore();
            else
            {
                // HideCore runs when the 300 ms text fade finishes, clearing the text and stopping
                // the timer only after the fade.
                textColorTween.Start(TweenStyle.Linear, textSprite.Color, Color.Transparent, 300, HideCore);
                textSprite.Tweens.ColorTween = textColorTween;
                iconColorTween.Start(TweenStyle.Linear, icon.Color, Color.Transparent, 300);
                icon.Tweens.ColorTween = iconColorTween;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is visible.
        /// </summary>
        /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
        public bool IsVisible => !textSprite.IsEmpty;

        /// <summary>
        /// Shows the specified text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="duration">The duration in milliseconds before fading out. If negative, the text will not fade out.</param>
        public void Show(string text, int duration)
        {
            Show(text, duration, null, Vector2.One, ColorPalette.Text);
        }

        /// <summary>
        /// Shows the specified text and image.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="duration">The duration in milliseconds before fading out. If negative, the text will not fade out.</param>
        /// <param name="image">The image.</param>
        public void Show(string text, int duration, AtlasImage image)
        {
            Show(text, duration, image, Vector2.One, ColorPalette.Text);
        }

        /// <summary>
        /// Shows the specified text and image.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="duration">The duration in milliseconds before fading out. If negative, the text will not fade out.</param>
        /// <param name="image">The image.</param>
        /// <param name="imageScale">The image scale.</param>
        public void Show(string text, int duration, AtlasImage image, Vector2 imageScale)
        {
            Show(text, duration, image, imageScale, ColorPalette.Text);
        }

        /// <summary>
        /// Shows the specified text and image.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="duration">The duration in milliseconds before fading out. If negative, the text will not fade out.</param>
        /// <param name="image">The image.</param>
        /// <param name="imageScale">The image scale.</param>
        /// <param name="textColor">The color of the text.</param>
        public void Show(string text, int duration, AtlasImage image, Vector2 imageScale, Color textColor)
        {
            textSprite.Color = textColor;

            if (Alignment == UIMessageAlignment.Top)
            {
                textSprite.PivotOrigin = RectanglePoint.Top;
                // VerticalPadding is applied inward from the edge: downward for top messages and
                // upward for bottom ones.
                textSprite.Position = GameConfig.SafeArea.GetPoint(RectanglePoint.Top, 0f, VerticalPadding);
            }
            else
            {
                textSprite.PivotOrigin = RectanglePoint.Bottom;
                textSprite.Position = GameConfig.SafeArea.GetPoint(RectanglePoint.Bottom, 0f, -VerticalPadding);
            }

            textSprite.Scale = ScaleInfo.MessageText * SpriteFonts.ScaleFactor;
            textSprite.Text = text;

            iconColorTween.Start(TweenStyle.Linear, Color.Transparent, Color.White, tweenDuration);
            // The fade ends at the requested text color because textSprite.Color was set to
            // textColor above.
            textColorTween.Start(TweenStyle.Linear, Color.Transparent, textSprite.Color, tweenDuration);

            // Text slides 3 units toward its resting position from outside: up from below for top
            // messages and down from above for bottom ones.
            if (Alignment == UIMessageAlignment.Top)
                positionTween.Start(TweenStyle.Linear, textSprite.PositionY + 3, textSprite.PositionY, tweenDuration);
            else
                positionTween.Start(TweenStyle.Linear, textSprite.PositionY - 3, textSprite.PositionY, tweenDuration);

            textSprite.Tweens.ColorTween = textColorTween;
            textSprite.Tweens.PositionYTween = positionTween;
            icon.PivotOrigin = RectanglePoint.Right;
            icon.Image = image;
            icon.Scale = imageScale;
            icon.Tweens.ColorTween = iconColorTween;

            // A negative duration keeps the message until Hide is called; zero means the default
            // of 2000 ms.
            if (duration >= 0)
                autoHideTimer.Start(duration == 0 ? 2000 : duration);
        }

        /// <summary>
        /// Gets or sets the vertical padding, in pixels, for the text shown.
        /// </summary>
        public int VerticalPadding { get; set; }
    }
}
