/*
 * A speaker that draws an extra buffer sprite on top of its own image and pulses both while
 * playing. The buffer follows the speaker's position, effects and atlas, and its image is named
 * after BaseName plus "Buffer". IsPlaying starts or stops the scale tweens.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using TinyEngine;
using SylaTo.Scripting;

namespace NineWitches
{
    [TinyEntity]
    public sealed class Speaker : InteractiveThing
    {
        private RectangleF collisionBox;
        private bool isPlaying;
        private readonly ImageSprite buffer = new ImageSprite { PivotOrigin = RectanglePoint.Bottom };

        public Speaker(string name) : base(name) { }

        private void StartPlaying()
        {
            // The body swells to 103% over 120 and the buffer to 105% over 100, so the two pulse
            // slightly out of step.
            Tweens.ScaleTween = Vector2Tween.StartNew(TweenStyle.QuadraticEaseInOut, Vector2.One, Vector2.One * 1.03f, 120, -1);
            buffer.Tweens.ScaleTween = Vector2Tween.StartNew(TweenStyle.QuadraticEaseInOut, Vector2.One, Vector2.One * 1.05f, 100, -1);
        }

        private void StopPlaying()
        {
            Tweens.ScaleTween?.Stop();
            buffer.Tweens.ScaleTween.Stop();
            // Scale is reset explicitly so that a pulse stopped midway does not leave a partial
            // scale behind.
            Scale = Vector2.One;
            buffer.Scale = Vector2.One;
        }

        protected override void OnAtlasChanged()
        {
            base.OnAtlasChanged();
            buffer.Image = Atlas?.GetImage($"{BaseName}Buffer");
        }

        protected override void OnDraw(GameTime gameTime)
        {
            base.OnDraw(gameTime);
            buffer.Draw(gameTime);
        }

        protected override void OnEffectsChanged()
        {
            base.OnEffectsChanged();
            buffer.Effects = this.Effects;
        }

        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            // The collision box is taken from the base once at load and returned from then on,
            // instead of being recomputed each time it is read.
            collisionBox = base.CollisionBox;
        }

        protected override void OnPositionChanged()
        {
            base.OnPositionChanged();
            buffer.Position = this.Position;
        }

        protected override void OnUnloadContent()
        {
            base.OnUnloadContent();
            // Going through the setter stops the pulses and restores the scale, but only if the
            // speaker was playing.
            IsPlaying = false;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            buffer.Update(gameTime);
        }

        public override RectangleF CollisionBox => collisionBox;

        [TinyProperty(CodingContext.Any)]
        public bool IsPlaying
        {
            get => isPlaying;
            set
            {
                // Assigning the value the property already has does nothing, so the tweens are not
                // restarted.
                if (value != this.IsPlaying)
                {
                    isPlaying = value;
                    if (isPlaying)
                    {
                        StartPlaying();
                    }
                    else
                    {
                        StopPlaying();
                    }
                }
            }
        }
    }
}
