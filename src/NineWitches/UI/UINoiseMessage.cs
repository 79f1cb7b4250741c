/*
 * Shows a timed text line in the top-left safe area with an animated noise icon to the right of
 * it. Show sets the text, starts a 500 ms fade-in and either starts the auto-hide timer or keeps
 * the message up without limit. OnUpdate advances the timer, fade and sprites and places the icon
 * against the text's bounding box every frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Globalization;
using TinyEngine;

namespace NineWitches.UI
{
    public sealed class UINoiseMessage : UIComponent
    {
        private readonly TinyTimer autoHideTimer = new TinyTimer();
        private readonly FloatTween fadeTween = new FloatTween();
        private readonly AnimatedSprite icon = new AnimatedSprite { Atlas = NWGame.UIAtlas, PivotOrigin = RectanglePoint.Left, Scale = new Vector2(0.5f) };
        private readonly TextSprite textSprite = new TextSprite(SpriteFonts.Outlined) { IsLocalizable = true, PivotOrigin = RectanglePoint.Left };
        /// <summary>
        /// Set when Show gets a negative duration, which keeps the message visible until Hide is
        /// called.
        /// </summary>
        private bool keepVisible;

        public UINoiseMessage()
        {
            SpriteAnimation animation = icon.Animations.Add(string.Empty);
            // The second argument of Frames.Add works out to 260, 220, 200 and 190 for frames
            // "NoiseIcon01" to "NoiseIcon04", because duration halves each time (80, 40, 20, 10).
            int position = 180;
            int duration = 80;

            for (int i = 1; i < 5; i++)
            {
                animation.Frames.Add("NoiseIcon0" + i.ToString(CultureInfo.InvariantCulture), position + duration);
                duration -= duration / 2;
            }
        }

        protected override void OnDraw(GameTime gameTime)
        {
            if (!IsVisible)
            {
                return;
            }

            // Text uses linear sampling and the icon uses point sampling, so they need two
            // separate batches.
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
            textSprite.Draw(gameTime);
            SpriteBatchHelper.End();

            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            icon.Draw(gameTime);
            SpriteBatchHelper.End();
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            if (autoHideTimer.IsRunning)
            {
                autoHideTimer.Update(gameTime);

                // Hide runs only if the icon is on frame 0 when the timer stops. Otherwise
                // IsVisible still turns false, because the timer is no longer running.
                if (!autoHideTimer.IsRunning && icon.CurrentAnimation.CurrentFrameIndex == 0)
                {
                    Hide();
                }
            }

            textSprite.Update(gameTime);
            icon.Update(gameTime);

            if (fadeTween.IsRunning)
            {
                fadeTween.Update(gameTime);
                // Both colors follow the fade value, so icon and text fade in together.
                icon.Color = Color.White * fadeTween.CurrentValue;
                textSprite.Color = ColorPalette.NoiseMessage * fadeTween.CurrentValue;
            }

            // Positions are recomputed every update, so the icon follows the width of the text, 1
            // pixel to its right.
            textSprite.Position = GameConfig.SafeArea.GetPoint(RectanglePoint.LeftTop, 0, 19);
            icon.Position = textSprite.BoundingBox.GetPoint(RectanglePoint.Right, 1, 0);
        }

        /// <summary>
        /// Hidden while the pillarbox is visible.
        /// </summary>
        public override bool CanDraw => !NWGame.Session.HUD.Pillarbox.IsVisible && base.CanDraw;

        public void Hide()
        {
            textSprite.Text = null;
            autoHideTimer.Stop();
        }

        /// <summary>
        /// Needs non-empty text and either a running timer or a negative duration from Show.
        /// </summary>
        public bool IsVisible => !textSprite.IsEmpty && (autoHideTimer.IsRunning || keepVisible);

        public int PositionX { get; set; }

        public void Show(string text, int duration)
        {
            // Chinese and Japanese fonts get the extra font scale factor.
            if (SpriteFonts.CurrentSet == FontSet.Chinese || SpriteFonts.CurrentSet == FontSet.Japanese)
            {
                textSprite.Scale = ScaleInfo.NoiseMessageText * SpriteFonts.ScaleFactor;
            }
            else
            {
                textSprite.Scale = ScaleInfo.NoiseMessageText;
            }

            textSprite.Text = text;
            fadeTween.Start(TweenStyle.Linear, 0, 1, 500);
            keepVisible = duration < 0;

            if (!keepVisible)
            {
                // A duration of 0 falls back to 2000 ms.
                autoHideTimer.Start(duration == 0 ? 2000 : duration);
            }

            // The icon restarts from its first frame on each Show.
            icon.CurrentAnimation.GoTo(FramePosition.FirstFrame);
        }
    }
}
