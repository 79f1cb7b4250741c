using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;
using NineWitches.Characters;

namespace NineWitches.Environment
{
    /// <summary>
    /// Owns the spirit-world overlay: three colour channels tweened between neutral white and a
    /// tint, a looping shader deformation, an ambient sound, and a cached list of the souls in the
    /// current location.
    /// </summary>
    public sealed class AstralPlane
    {
        #region Constants

        /// <summary>
        /// Period in milliseconds of the looping magnitude and scaleX tweens once the two-second
        /// ramp-in has finished.
        /// </summary>
        private const int loopInterval = 8000;

        #endregion

        #region Read-only fields

        /// <summary>
        /// An array containing atmosphere colors, which tweens may change over time.
        /// </summary>
        private readonly float[] currentAtmosphereColors = { 1, 1, 1 };

        /// <summary>
        /// An array containing destination atmosphere colors, which tweens may change over time.
        /// </summary>
        private readonly float[] finalAtmosphereColors = { 0.45f, 0.7f, 0.9f };

        /// <summary>
        /// An array of <see cref="FloatTween"/> for animating atmosphere colors with tweens.
        /// </summary>
        private readonly FloatTween[] colorTweens = { new FloatTween(), new FloatTween(), new FloatTween() };

        /// <summary>
        /// A <see cref="FloatTween"/> object for animating the magnitude with tween.
        /// </summary>
        private readonly FloatTween magnitudeTween = new FloatTween();

        /// <summary>
        /// A <see cref="FloatTween"/> value for animating the scaleX with tween.
        /// </summary>
        private readonly FloatTween scaleXTween = new FloatTween();

        /// <summary>
        /// A <see cref="FloatTween"/> value for animating the scaleY with tween.
        /// </summary>
        private readonly FloatTween scaleYTween = new FloatTween();

        /// <summary>
        /// A read-only list of souls in this location.
        /// </summary>
        private readonly List<Soul> souls = new List<Soul>();

        #endregion

        #region Fields

        /// <summary>
        /// A <see cref="SoundCueInstance"/> object for playing the Astral Plane ambient.
        /// </summary>
        private SoundCueInstance astralAmbient;

        #endregion

        #region Methods

        /// <summary>
        /// Draws the Astral Plane atmosphere.
        /// </summary>
        /// <param name="renderTargets">The render target chain.</param>
        /// <exception cref="ArgumentNullException">Parameter <paramref name="renderTargets"/> is null.</exception>
        public void DrawAtmosphere(RenderTarget2DChain renderTargets)
        {
            if (renderTargets == null)
                throw new ArgumentNullException(nameof(renderTargets));

            // The three channels are read from currentAtmosphereColors, which Update fills from
            // the colour tweens, so the tint lags one Update behind any tween start.
            NWGame.Shaders.ColorReduction.Parameters["r"].SetValue(currentAtmosphereColors[0]);
            NWGame.Shaders.ColorReduction.Parameters["g"].SetValue(currentAtmosphereColors[1]);
            NWGame.Shaders.ColorReduction.Parameters["b"].SetValue(currentAtmosphereColors[2]);
            // Swap before drawing so PreviousTarget holds the scene so far and the filtered copy
            // lands in CurrentTarget.
            renderTargets.Swap();
            TinyGame.Instance.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, NWGame.Shaders.ColorReduction);
            // The pass is applied explicitly because Immediate sort mode sends each draw straight
            // away, so the effect state must be set before the Draw call.
            NWGame.Shaders.ColorReduction.Techniques[0].Passes[0].Apply();
            TinyGame.Instance.SpriteBatch.Draw(renderTargets.PreviousTarget, renderTargets.CurrentTarget.Bounds, Color.White);
            TinyGame.Instance.SpriteBatch.End();
        }

        /// <summary>
        /// Draws a deformation on the Astral Plane, using the specified rendering target chain.
        /// </summary>
        /// <param name="renderTargets">The render target chain.</param>
        /// <exception cref="ArgumentNullException">Parameter <paramref name="renderTargets"/> is null.</exception>
        public static void DrawPlaneDeformation(RenderTarget2DChain renderTargets)
        {
            // Static because it uses only the shader's parameters, which Update sets from the
            // tweens while the plane is visible.
            if (renderTargets == null)
                throw new ArgumentNullException(nameof(renderTargets));

            renderTargets.Swap();
            TinyGame.Instance.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, NWGame.Shaders.AstralPlane);
            TinyGame.Instance.SpriteBatch.Draw(renderTargets.PreviousTarget, renderTargets.CurrentTarget.Bounds, Color.White);
            TinyGame.Instance.SpriteBatch.End();
        }

        /// <summary>
        /// Enters the Astral Plane.
        /// </summary>
        /// <param name="immediate">True to enter without animating the level, otherwise false to animate when entering.</param>
        public void Enter(bool immediate)
        {
            // Loop the Astral Plane ambient sound
            if (astralAmbient == null) astralAmbient = SoundHelper.GetSoundCue(SoundCueName.AstralPlane).PopInstance();
            // Fade-in the applying sound
            astralAmbient.FadeIn(2000);
            // If paused, resume the sound
            if (astralAmbient.State == SoundState.Paused) astralAmbient.Resume();
            // Otherwise, just play the sound
            else astralAmbient.Play();
            // If should avoid animation...
            if (immediate)
            {
                // Stopping the tweens matters: a running colour tween would overwrite these values
                // on the next Update and later set the state back to Active.
                for (int i = 0; i < currentAtmosphereColors.Length; i++)
                {
                    colorTweens[i].Stop();
                    currentAtmosphereColors[i] = finalAtmosphereColors[i];
                }
                // Immediate entry skips the Entering state, so IsVisible turns true at once.
                State = AstralPlaneState.Active;
            }
            // Should enter with animation...
            else
            {
                // Tween the colors to the atmosphere colors
                for (int i = 0; i < colorTweens.Length; i++)
                {
                    FloatTween tween = colorTweens[i];
                    // Each of the three tweens gets its own callback, so Active is set three
                    // times; with equal durations they finish together.
                    tween.Start(TweenStyle.Linear, currentAtmosphereColors[i], finalAtmosphereColors[i], 2000, () => State = AstralPlaneState.Active);
                }
                // Set after starting the tweens; their callbacks only run from Update, so Active
                // cannot be set before Entering.
                State = AstralPlaneState.Entering;
            }

            // Ramps from 0 to 10 over two seconds, then loops from that end value to 30 for good
            // (-1 repeat). scaleY uses a 13000 ms period instead of loopInterval, so the two axes
            // drift out of step.
            scaleXTween.Start(TweenStyle.Linear, 0, 10, 2000, () => scaleXTween.Start(TweenStyle.Linear, scaleXTween.EndValue, 30, loopInterval, -1));
            scaleYTween.Start(TweenStyle.Linear, 0, 10, 2000, () => scaleYTween.Start(TweenStyle.Linear, scaleYTween.EndValue, 30, 13000, -1));
            magnitudeTween.Start(TweenStyle.Linear, 0, 0.004f, 2000, () => magnitudeTween.Start(TweenStyle.Linear, magnitudeTween.EndValue, 0.006f, loopInterval, -1));
        }

        /// <summary>
        /// Exits the Astral Plane.
        /// </summary>
        public void Exit()
        {
            // The parameterless overload always animates the exit.
            Exit(false);
        }

        /// <summary>
        /// Exits the Astral Plane.
        /// </summary>
        /// <param name="immediate">True to exit without animating the level, otherwise false to animate when exiting.</param>
        public void Exit(bool immediate)
        {
            // State is set first because the branch below reads it instead of the parameter.
            State = immediate ? AstralPlaneState.Inactive : AstralPlaneState.Exiting;
            // An immediate exit still fades the sound out over 100 ms rather than cutting it.
            var duration = immediate ? 100 : 2000;

            // Fade-out the Astral Plane ambient
            astralAmbient?.FadeOut(duration);
            // Should exit with animation: restore all the tweened properties with animation
            if (State == AstralPlaneState.Exiting)
            {
                for (int i = 0; i < colorTweens.Length; i++)
                {
                    FloatTween tween = colorTweens[i];
                    // Colours return to 1, the neutral value of the colour-reduction shader; the
                    // last callback to finish sets Inactive.
                    tween.Start(TweenStyle.QuadraticEaseOut, currentAtmosphereColors[i], 1, duration, () => State = AstralPlaneState.Inactive);
                }
                // The deformation tweens start from their current values so an exit during the
                // ramp-in does not jump.
                scaleXTween.Start(TweenStyle.CubicEaseOut, scaleXTween.CurrentValue, 0, duration);
                scaleYTween.Start(TweenStyle.CubicEaseOut, scaleYTween.CurrentValue, 0, duration);
                magnitudeTween.Start(TweenStyle.CubicEaseOut, magnitudeTween.CurrentValue, 0, duration);
            }
            else
            {
                // Stop any running colour tweens so their callbacks cannot set the state back to Active.
                for (int i = 0; i < currentAtmosphereColors.Length; i++)
                {
                    colorTweens[i].Stop();
                    currentAtmosphereColors[i] = 1;
                }
            }
        }

        /// <summary>
        /// Gets the distance for the closest soul.
        /// </summary>
        /// <param name="position">The position to calculate the distance.</param>
        /// <returns>The distance for the closest soul in the astral plane.</returns>
        public float GetClosestSoulDistance(Vector2 position)
        {
            // With no souls the result is float.MaxValue, so a caller comparing it against a range
            // sees "no soul nearby".
            float closestDistance = float.MaxValue;
            for (int i = 0; i < souls.Count; i++)
            {
                float distance = Vector2.Distance(souls[i].Position, position);
                if (distance < closestDistance)
                    closestDistance = distance;
            }
            return closestDistance;
        }

        /// <summary>
        /// Invalidates this atmosphere and updates the souls.
        /// </summary>
        public void Invalidate()
        {
            // When there is no location the previous soul list is kept rather than cleared.
            if (NWGame.Session.Location != null)
            {
                souls.Clear();
                foreach (Soul soul in NWGame.Session.Location.Inventory.OfType<Soul>()) souls.Add(soul);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the Astral Plane is visible.
        /// </summary>
        public bool IsVisible => State != AstralPlaneState.Inactive;

        /// <summary>
        /// Gets the Astral Plane atmosphere state.
        /// </summary>
        public AstralPlaneState State { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Updates the environment atmosphere.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < colorTweens.Length; i++)
            {
                FloatTween tween = colorTweens[i];
                // Colour channels change only while their tween runs; a stopped tween leaves the
                // value written by Enter in place.
                if (tween.IsRunning)
                {
                    tween.Update(gameTime);
                    currentAtmosphereColors[i] = tween.CurrentValue;
                }
            }
            // If the Astral Plane is visible...
            if (IsVisible)
            {
                NWGame.Shaders.AstralPlane.Parameters["magnitude"].SetValue(magnitudeTween.CurrentValue);
                NWGame.Shaders.AstralPlane.Parameters["scaleX"].SetValue(scaleXTween.CurrentValue);
                NWGame.Shaders.AstralPlane.Parameters["scaleY"].SetValue(scaleYTween.CurrentValue);
                // Resume is called every visible frame, so an ambient paused while the plane was
                // hidden plays again once the plane is shown.
                astralAmbient?.Resume();
            }
            // Otherwise, it's not visible so pause the Astral Plane ambient
            else
                astralAmbient?.Pause();

            // The deformation tweens advance even while the plane is invisible, so the exit fade
            // reaches 0 in the background.
            magnitudeTween.Update(gameTime);
            scaleXTween.Update(gameTime);
            scaleYTween.Update(gameTime);
        }
        #endregion
    }
}
