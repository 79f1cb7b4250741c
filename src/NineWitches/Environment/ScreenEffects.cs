/*
 * Applies full-screen shader passes after the scene is drawn: colour reduction first, then
 * brightness on the reduced image. Each pass swaps render targets and redraws the previous target
 * into the current one through its shader with opaque blending. A pass is skipped while its
 * setting is neutral. ChangeBrightness can set brightness at once or start a tween that OnUpdate
 * copies into Brightness each frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using TinyEngine;

#nullable enable

namespace NineWitches.Environment
{
    public sealed class ScreenEffects : GameObject
    {
        private readonly FloatTween brightnessTween = new FloatTween();
        private float brightness;
        private void DrawBrightness()
        {
            NWGame.Shaders.Brightness.Parameters["Intensity"].SetValue(Brightness);
            // After the swap, the previous target holds the image so far and the current target
            // receives the shaded copy.
            NWGame.Instance.RenderTargets.Swap();
            NWGame.Instance.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, effect: NWGame.Shaders.Brightness);
            NWGame.Shaders.Brightness.Techniques[0].Passes[0].Apply();
            NWGame.Instance.SpriteBatch.Draw(NWGame.Instance.RenderTargets.PreviousTarget!, NWGame.Instance.RenderTargets.CurrentTarget!.Bounds, Color.White);
            NWGame.Instance.SpriteBatch.End();
        }
        private void DrawColorReduction()
        {
            NWGame.Shaders.ColorReduction.Parameters["r"].SetValue(ColorReduction.R);
            NWGame.Shaders.ColorReduction.Parameters["g"].SetValue(ColorReduction.G);
            NWGame.Shaders.ColorReduction.Parameters["b"].SetValue(ColorReduction.B);
            NWGame.Instance.RenderTargets.Swap();
            NWGame.Instance.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, effect: NWGame.Shaders.ColorReduction);
            NWGame.Shaders.ColorReduction.Techniques[0].Passes[0].Apply();
            NWGame.Instance.SpriteBatch.Draw(NWGame.Instance.RenderTargets.PreviousTarget!, NWGame.Instance.RenderTargets.CurrentTarget!.Bounds, Color.White);
            NWGame.Instance.SpriteBatch.End();
        }
        protected override void OnDraw(GameTime gameTime)
        {
            if (!ColorReduction.IsZero)
                DrawColorReduction();
            // Brightness 0 leaves the image unchanged, so the pass is skipped.
            if (Brightness != 0)
                DrawBrightness();
        }
        protected override void OnUpdate(GameTime gameTime)
        {
            if (IsChangingBrightness)
            {
                brightnessTween.Update(gameTime);
                // Goes through the setter, so tweened values are clamped too.
                Brightness = brightnessTween!.CurrentValue;
            }
        }
        #region Properties
        /// <summary>
        /// Values outside the range are clamped: 1.5 becomes 1 and -2 becomes -1.
        /// </summary>
        public float Brightness // Ranges in [-1, 1]
        {
            get => brightness;
            set
            {
                if (value != brightness)
                    brightness = MathHelper.Clamp(value, -1, 1);
            }
        }
        /// <summary>
        /// A duration below 1 applies the value at once and stops any running tween, so the tween
        /// cannot overwrite the value on the next update. Otherwise the tween starts from the
        /// present brightness.
        /// </summary>
        public void ChangeBrightness(float brightness, TweenStyle tweenStyle, int duration)
        {
            if (duration < 1) // Finished immediatly.
            {
                StopBrightnessTween();
                Brightness = brightness;
            }
            else brightnessTween!.Start(tweenStyle, Brightness, brightness, duration);
        }
        public bool IsChangingBrightness => brightnessTween!.IsRunning;
        public ColorAdjustmentRatio ColorReduction { get; } = new ColorAdjustmentRatio();
        #endregion
        #region Methods
        public void StopBrightnessTween() => brightnessTween?.Stop();
        #endregion
    }
}
