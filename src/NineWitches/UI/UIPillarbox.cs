/*
 * Slides a pair of bars in from the top and bottom screen edges and back out again. Show and Hide
 * start matching Y-position tweens on both images and attach them to the sprites. IsVisible
 * becomes true as soon as Show starts but false only when the bottom hide tween completes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches.UI
{
    public sealed class UIPillarbox : GameObject
    {
        private readonly ImageSprite bottomImage = new ImageSprite(NWGame.UIAtlas.Pillarbox);
        private readonly FloatTween bottomTween = new FloatTween();
        private readonly ImageSprite topImage = new ImageSprite(NWGame.UIAtlas.Pillarbox) { Effects = SpriteEffects.FlipVertically };
        private readonly FloatTween topTween = new FloatTween();

        public UIPillarbox()
        {
            // Both bars start off screen: the top one a full height above the screen and the
            // bottom one just below it.
            topImage.PositionY = -topImage.BoundingBox.Height;
            bottomImage.PositionY = GameConfig.BaseHeight;
        }

        protected override void OnDraw(GameTime gameTime)
        {
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            topImage.Draw(gameTime);
            bottomImage.Draw(gameTime);
            SpriteBatchHelper.End();
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            bottomImage.Update(gameTime);
            topImage.Update(gameTime);
        }

        /// <summary>
        /// Drawn only while the session is pushed, whatever IsVisible says.
        /// </summary>
        public override bool CanDraw => NWGame.Session.IsPushed;

        public void Hide()
        {
            Hide(false);
        }

        public void Hide(bool immediate)
        {
            if (IsVisible)
            {
                // Each tween starts from the bar's current Y, so a hide that interrupts a show
                // begins from where the bar is. Immediate hiding uses a 1 ms tween rather than
                // setting positions directly.
                topTween.Start(
                    TweenStyle.Linear,
                    topImage.PositionY,
                    -topImage.BoundingBox.Height,
                    immediate ? 1 : 350);

                topImage.Tweens.PositionYTween = topTween;

                bottomTween.Start(
                    TweenStyle.Linear,
                    bottomImage.PositionY,
                    GameConfig.BaseHeight,
                    immediate ? 1 : 350,
                    () => IsVisible = false);

                bottomImage.Tweens.PositionYTween = bottomTween;
            }
        }

        public bool IsVisible { get; private set; }

        /// <summary>
        /// Tracks only the top tween, which has the same duration as the bottom one.
        /// </summary>
        public bool IsAnimationRunning => topTween.IsRunning;

        public void Show()
        {
            Show(false);
        }

        public void Show(bool immediate)
        {
            if (!IsVisible)
            {
                // The normal show duration comes from the session, and immediate mode uses 1 ms.
                int duration = immediate ? 1 : NWGame.Session.PillarboxDuration;

                topTween.Start(
                    TweenStyle.CubicEaseOut,
                    topImage.PositionY,
                    0,
                    duration);

                topImage.Tweens.PositionYTween = topTween;

                bottomTween.Start(
                    TweenStyle.CubicEaseOut,
                    bottomImage.PositionY,
                    GameConfig.BaseHeight - bottomImage.BoundingBox.Height,
                    duration);

                bottomImage.Tweens.PositionYTween = bottomTween;
                // Set at once, unlike Hide, so a second Show while the bars are still sliding in
                // does nothing.
                IsVisible = true;
            }
        }
    }
}
