using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using TinyEngine;

namespace NineWitches
{
    /// <summary>
    /// A 2D post processing effect providing horizontal wave which is used to mimick an out-of-body state.
    /// </summary>
    public sealed class FlashbackEffect : GameObject
    {
        // ------------------------------------------------------------------
        /// <summary>
        /// Initializes a new <see cref="FlashbackEffect"/> instance.
        /// </summary>
        public FlashbackEffect()
        {
            // Load the shader effect via TinyEngine's content manager.
            this.effect = TinyGame.Instance.Content.Load<Effect>("Effects/PlaneDeformation");
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Draws the scene with a plane deformation.
        /// </summary>
        /// <param name="gameTime">The <see cref="GameTime"/> object.</param>
        protected override void OnDraw(GameTime gameTime)
        {
            // Swap first so the frame drawn so far becomes PreviousTarget and is redrawn through
            // the shader into the new CurrentTarget.
            TinyGame.Instance.RenderTargets.Swap();
            // The shader is passed to Begin so every pixel of the copied frame is deformed; Opaque
            // blending overwrites the target instead of mixing with it.
            TinyGame.Instance.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, this.effect);
            TinyGame.Instance.SpriteBatch.Draw(TinyGame.Instance.RenderTargets.PreviousTarget, TinyGame.Instance.RenderTargets.CurrentTarget.Bounds, Color.White);
            TinyGame.Instance.SpriteBatch.End();
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Updates this game object.
        /// </summary>
        /// <param name="gameTime">The <see cref="GameTime"/> object.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            // Parameters are pushed before the tweens advance, so the shader always sees the value
            // from the end of the previous frame.
            this.effect.Parameters["magnitude"].SetValue(this.magnitudeTween.CurrentValue);
            this.effect.Parameters["scaleX"].SetValue(this.scaleXTween.CurrentValue);
            this.effect.Parameters["scaleY"].SetValue(this.scaleYTween.CurrentValue);

            this.magnitudeTween.Update(gameTime);
            this.scaleXTween.Update(gameTime);
            this.scaleYTween.Update(gameTime);
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Flags whether this game object can be drawn.
        /// </summary>
        public override bool CanDraw
        {
            // Drawing stops once the X scale tween finishes, so after a ramp-out to zero the scene
            // is no longer copied through the shader.
            get { return this.IsRunning; }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Flags whether this game object can be updated.
        /// </summary>
        public override bool CanUpdate
        {
            get { return this.IsRunning; }
        }
        
        // ------------------------------------------------------------------
        /// <summary>
        /// Hides the effect by ramping-out over 1.5 seconds.
        /// </summary>
        public void Hide()
        {
            // All three tweens run for the same 1500 ms so they reach zero together; the X tween
            // finishing is what ends IsRunning.
            this.scaleXTween.Start(TweenStyle.QuadraticEaseInOut, this.scaleXTween.CurrentValue, 0f, 1500);
            this.scaleYTween.Start(TweenStyle.QuadraticEaseInOut, this.scaleYTween.CurrentValue, 0f, 1500);
            this.magnitudeTween.Start(TweenStyle.QuadraticEaseInOut, this.magnitudeTween.CurrentValue, 0f, 1500);
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Gets a value indicating whether the effect is running.
        /// </summary>
        public bool IsRunning
        {
            // Only the X scale tween is checked, which relies on all three tweens being started
            // with the same durations.
            get { return this.scaleXTween.IsRunning; }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Starts the effect by ramping-in.
        /// </summary>
        /// <param name="duration">The ramping-in time in [ms].</param>
        public void In(int duration)
        {
            // The duration is split into a quarter ramp and three quarters of loop, e.g. 2000 ms
            // gives 500 ms ramp and 1500 ms loop.
            var rampDuration = (int)(duration * 0.25f);   // Ramp up time.
            var loopDuration = (int)(duration * 0.75f);   // Effect loop time.
            // On completion of the ramp the tween chains into a slower growth from the current
            // value (about 5) up to 30.
            this.scaleXTween.Start(TweenStyle.Linear, 0f, 5f, rampDuration, () => this.scaleXTween.Start(TweenStyle.Linear, this.scaleXTween.CurrentValue, 30f, loopDuration));
            this.scaleYTween.Start(TweenStyle.Linear, 0f, 5f, rampDuration, () => this.scaleYTween.Start(TweenStyle.Linear, this.scaleYTween.CurrentValue, 10f, loopDuration));
            // The chained magnitude tween starts at the literal 0.004 rather than CurrentValue,
            // matching the end of the ramp.
            this.magnitudeTween.Start(TweenStyle.Linear, 0f, 0.004f, rampDuration, () => this.magnitudeTween.Start(TweenStyle.Linear, 0.004f, 0.006f, loopDuration));
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Stops the effect by ramping-out.
        /// </summary>
        /// <param name="duration">The ramping-out time in [ms].</param>
        public void Out(int duration)
        {
            // Each tween ramps down from wherever it currently is, so Out can interrupt In at any
            // point without a jump.
            this.scaleXTween.Start(TweenStyle.Linear, this.scaleXTween.CurrentValue, 0f, duration);
            this.scaleYTween.Start(TweenStyle.Linear, this.scaleYTween.CurrentValue, 0f, duration);
            this.magnitudeTween.Start(TweenStyle.Linear, this.magnitudeTween.CurrentValue, 0f, duration);
        }
    
        // Private members
        private readonly Effect effect;
        private readonly FloatTween magnitudeTween = new FloatTween();
        private readonly FloatTween scaleXTween = new FloatTween();
        private readonly FloatTween scaleYTween = new FloatTween();
    }
}
