/*
 * Location that post-processes its whole frame through the hell plane shader. OnLoadContent starts
 * three tweens for the shader's magnitude and X/Y scale. Each tween ramps up from zero over 2
 * seconds, then a completion callback restarts it for a slower phase. OnUpdate pushes the current
 * tween values into the shader every frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Locations {
    /// <summary>
    /// Location drawn through the hell plane shader, with animated distortion parameters.
    /// </summary>
    [TinyEntity]
    public class Hell : Location {

        /// <summary>
        /// Duration in milliseconds of the magnitude and X scale phase after the ramp.
        /// </summary>
        private int loopInterval = 8000;

        private readonly FloatTween magnitudeTween = new FloatTween();
        private readonly FloatTween scaleXTween = new FloatTween();
        private readonly FloatTween scaleYTween = new FloatTween();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name for the new <see cref="Location"/>.</param>
        public Hell(string name)
               : base(name) { }

        protected override void OnDraw(GameTime gameTime) {
            base.OnDraw(gameTime);
            // Esta nueva render target es pintada acá con todos estos parámetros.
            TinyGame.Instance.RenderTargets.Swap();
            // Immediate mode with an opaque blend applies the shader while copying the frame,
            // replacing the target's contents.
            TinyGame.Instance.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, NWGame.Shaders.HellPlane);
            // Stretches the frame that was just drawn over the full current target.
            TinyGame.Instance.SpriteBatch.Draw(TinyGame.Instance.RenderTargets.PreviousTarget, TinyGame.Instance.RenderTargets.CurrentTarget.Bounds, Color.White);
            TinyGame.Instance.SpriteBatch.End();
        }

        protected override void OnLoadContent() {
            base.OnLoadContent();
            // After the ramp to 10, the X scale goes from 10 to 30 over 8000 ms.
            this.scaleXTween.Start(TweenStyle.Linear, 0f, 10f, 2000, () => {
                this.scaleXTween.Start(TweenStyle.Linear, scaleXTween.EndValue, 30f, this.loopInterval, -1);
            });
            this.scaleYTween.Start(TweenStyle.Linear, 0f, 10f, 2000, () => {
                // The Y phase lasts 13000 ms instead of 8000, so X and Y drift out of step.
                this.scaleYTween.Start(TweenStyle.Linear, scaleYTween.EndValue, 30f, this.loopInterval + 5000, -1);
            });
            // Magnitude ramps from 0 to 0.004 and then moves toward 0.006.
            this.magnitudeTween.Start(TweenStyle.Linear, 0f, 0.004f, 2000, () => {
                this.magnitudeTween.Start(TweenStyle.Linear, this.magnitudeTween.EndValue, 0.006f, this.loopInterval, -1);
            });
        }

        protected override void OnUpdate(GameTime gameTime) {
            base.OnUpdate(gameTime);
            // The tweens are advanced before the parameters are set, so the shader gets this
            // frame's values.
            this.magnitudeTween.Update(gameTime);
            this.scaleXTween.Update(gameTime);
            this.scaleYTween.Update(gameTime);

            // Cargo cada parámetro 
            NWGame.Shaders.HellPlane.Parameters["magnitude"].SetValue(this.magnitudeTween.CurrentValue); 
            NWGame.Shaders.HellPlane.Parameters["scaleX"].SetValue(this.scaleXTween.CurrentValue);
            NWGame.Shaders.HellPlane.Parameters["scaleY"].SetValue(this.scaleYTween.CurrentValue);

        }

    }
}
