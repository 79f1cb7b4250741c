/*
 * Shows a prohibition icon at the top-right corner of the safe area after playing the input error
 * sound. Show assigns a fresh colour tween to the sprite, and the icon counts as visible, drawable
 * and updatable exactly while the sprite holds a colour tween. Drawing uses point sampling inside
 * its own sprite batch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches.UI
{
    internal sealed class UIProhibitionIcon : GameObject
    {
        /// <summary>
        /// The icon's top-right corner is pinned to the top-right of the safe area.
        /// </summary>
        private readonly ImageSprite prohibitionIcon = new ImageSprite(NWGame.UIAtlas.ProhibitionIcon)
        {
            PivotOrigin = RectanglePoint.RightTop,
            Position = GameConfig.SafeArea.GetPoint(RectanglePoint.RightTop),
        };

        protected override void OnDraw(GameTime gameTime)
        {
            if (this.IsVisible)
            {
                SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
                prohibitionIcon.Draw(gameTime);
                SpriteBatchHelper.End();
            }
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            prohibitionIcon.Update(gameTime);
        }

        public override bool CanDraw
        {
            get { return this.IsVisible; }
        }

        public override bool CanUpdate
        {
            get { return this.IsVisible; }
        }

        public bool IsVisible
        {
            // Visibility depends only on whether a colour tween is assigned, not on the colour it
            // has reached.
            get { return prohibitionIcon.Tweens.ColorTween != null; }
        }

        internal void Show()
        {
            // The sound plays on every call, even if the icon is already showing.
            SoundHelper.Play(SoundCueName.InputError);

            // Each call replaces any current tween with a new one, so the fade restarts from
            // transparent.
            ColorTween colorTween = new ColorTween()
            {
                BounceDelay = 200,
            };
            colorTween.Start(TweenStyle.CubicEaseOut, Color.Transparent, Color.White, 250, 1);
            prohibitionIcon.Tweens.ColorTween = colorTween;
        }
    }
}
