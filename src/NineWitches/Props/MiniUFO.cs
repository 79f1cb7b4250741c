/*
 * A small foreground UFO prop that scripts bring down over the avatar and send away again; it bobs
 * while hovering and shows a tractor beam beneath it. Descend tweens it down from above the
 * viewport, then FadeInTractorBeam and BlinkTractorBeam follow through tween callbacks. Ascend
 * fades the beam out, then GoAway tweens the UFO upward. The beam is drawn only while no vertical
 * tween runs and either the visible flag is set or a beam color tween is active.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using System;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Props
{

    [TinyEntity]
    public sealed class MiniUFO : Thing25D
    {
        /// <summary>
        /// Bobbing offset from 0 to 1 added to the drawn Y. It is started in the constructor and
        /// advanced in OnUpdate.
        /// </summary>
        readonly FloatTween floatTween = new FloatTween();
        bool isTractorBeamVisible;
        readonly ImageSprite tractorBeam = new ImageSprite(NWGame.EnvironmentAtlas.MiniTractorBeam) { PivotOrigin = RectanglePoint.Top };
        readonly Color tractorBeamColor = Color.White * 0.5f;

        public MiniUFO(string name) : base(name)
        {
            this.Atlas = NWGame.PropsAtlas;
            this.DepthOffset = 10000;
            this.LayerName = NWSession.ForegroundLayer.Name;
            var idleAnimation = this.Animations.Add("");
            idleAnimation.Frames.AddSequence("UFO", 100, 1, 7, "00");
            floatTween.Start(TweenStyle.Linear, 0f, 1f, 600, -1);
        }
        
        [TinyMethod(CodingContext.Execution)]
        public void Ascend()
        {
            if (this.Location == null)
            {
                return;
            }
            this.isTractorBeamVisible = false;
            // Because the flag is cleared first, the beam keeps drawing only while this fade-out
            // tween runs.
            this.tractorBeam.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, this.tractorBeamColor, Color.Transparent, 1000, GoAway);
        }

        void GoAway()
        {
            // The target is 50 units above the top edge of the location's bounding box.
            var target = this.Location.BoundingBox.GetPoint(RectanglePoint.Top, 0, -50);
            this.Tweens.PositionYTween = FloatTween.StartNew(TweenStyle.CubicEaseIn, this.PositionY, target.Y, 2000);
        }

        void BlinkTractorBeam()
        {
            this.tractorBeam.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, this.tractorBeamColor, this.tractorBeamColor * 0.9f, 100, -1);
        }
        
        [TinyMethod(CodingContext.Execution)]
        public void Descend()
        {
            if (NWGame.Session.Avatar == null)
            {
                return;
            }
            this.isTractorBeamVisible = true;
            var target = GameHelper.Random(NWGame.Session.Avatar.Position, 100);
            // The stored abduction point is a random spot derived from the avatar position,
            // clamped into the avatar's walk area for its blocking level.
            NWGame.Session.Map.LastAbductionPosition = NWGame.Session.Avatar.WalkArea.Clamp(target, NWGame.Session.Avatar.ColliderBlockingLevel);

            this.PositionX = NWGame.Session.Avatar.PositionX;
            // The UFO starts directly above the avatar, 5 units above the viewport's top edge, so
            // it enters from off screen.
            this.PositionY = NWGame.Session.Viewport.Top - 5;
            var position = NWGame.Session.Avatar.Position;
            position.Y -= 30;
            NWGame.Session.Location.Inventory.Add(this);
            // It hovers 30 units above the avatar, and the beam fades in only after this 2000 ms
            // descent finishes.
            this.Tweens.PositionYTween = TinyEngine.FloatTween.StartNew(TinyEngine.TweenStyle.CubicEaseOut, this.PositionY, position.Y, 2000, FadeInTractorBeam);
        }
        void FadeInTractorBeam()
        {
            this.tractorBeam.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, Color.Transparent, this.tractorBeamColor, 1000, BlinkTractorBeam);
        }

        [TinyMethod(CodingContext.Any)]
        public void PlaceAtAbductionPosition()
        {
            var avatar = NWGame.Session?.Avatar;
            if (avatar != null)
            {
                // Restores the hovering state without animation: the UFO goes into the map
                // inventory above the avatar with the beam already blinking.
                NWGame.Session.Map.Inventory.Add(this);
                this.Position = new Vector2(avatar.PositionX, avatar.PositionY - 30);
                this.BlinkTractorBeam();
                this.isTractorBeamVisible = true;
            }
        }
        [TinyMethod(CodingContext.Any)]
        public void ShowTractorBeam()
        {
            FadeInTractorBeam();
        }
        protected override void OnDraw(GameTime gameTime)
        {
            // The bob is applied only for drawing and removed after base.OnDraw. With an offset of
            // 0.4, the UFO and beam draw 0.4 lower, and PositionY is then restored unchanged.
            this.PositionY += this.floatTween.CurrentValue;
            if (!this.Tweens.HasPositionYTween)
            {
                if (this.isTractorBeamVisible || this.tractorBeam.Tweens.HasColorTween)
                {
                    this.tractorBeam.Position = this.BoundingBox.GetPoint(RectanglePoint.Middle, 0, this.floatTween.CurrentValue);
                    this.tractorBeam.Draw(gameTime);
                }
            }
            base.OnDraw(gameTime);
            this.PositionY -= this.floatTween.CurrentValue;
        }

        protected override void OnUnloadContent()
        {
            base.OnUnloadContent();
            this.Tweens.Clear();
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            this.floatTween.Update(gameTime);
            this.tractorBeam.Update(gameTime);
        }

    }
}
