/*
 * Plays a one-shot lightning strike on a target. Show places the bolt animation at the target's
 * position, starts a lightning visual effect over its hit box, vibrates the controller, shakes the
 * room camera and plays a sound. The sprite is drawn only while its animation plays and is not
 * complete.
 */
using Microsoft.Xna.Framework;
using System;
using SylaTo;
using TinyEngine;
using NineWitches.VisualEffects;

#nullable enable

namespace NineWitches.Environment
{
    public sealed class HellLightningBolt : GameObject
    {
        private readonly LightningBoltEffect effect = new LightningBoltEffect();
        private readonly AnimatedSprite sprite = new AnimatedSprite()
        {
            Atlas = NWGame.EnvironmentAtlas,
            PivotOrigin = RectanglePoint.Bottom
        };
        public HellLightningBolt()
        {
            sprite.Animations.Add(string.Empty).Frames.AddSequence("HellLightningBolt", 80, 1, 3, "00");
            // Stopped here so nothing is drawn until Show.
            sprite.StopAnimation();
        }
        protected override void OnDraw(GameTime gameTime)
        {
            if (sprite.IsPlayingAnimation && !sprite.CurrentAnimation!.IsCompleted)
                sprite.Draw(gameTime);
        }
        protected override void OnUpdate(GameTime gameTime) => sprite.Update(gameTime);
        public void Show(Thing25D target)
        {
            // Throws before any effect starts.
            if (target is null) throw new ArgumentNullException(nameof(target));
            sprite.Position = target.Position;
            sprite.PlayAnimation(string.Empty, false);
            // The effect area is the hit box widened by 10 horizontally, with its height
            // unchanged.
            effect.Start(RectangleF.Inflate(target.HitBox, 10, 0));
            target.AddVisualEffect(effect);
            InputEngine.Vibrate(NWGame.PlayerIndex, 200, 0.4f, 0.4f);
            NWGame.Session!.RoomCamera.Shake(TweenStyle.Linear, new Vector2(0.5f), 66, 4);
            SoundHelper.Play(SoundCueName.LightningBolt);
        }
    }
}
