using System;
using Microsoft.Xna.Framework;

namespace TinyEngine
{
    /// <summary>
    /// Interpolates a value from a start to an end value over a duration in milliseconds, eased by a
    /// <see cref="TweenStyle"/>. Advanced by <see cref="Update"/>.
    /// </summary>
    /// <remarks>
    /// Each bounce runs the tween once more in the opposite direction, after <see cref="BounceDelay"/>;
    /// StartValue and EndValue are swapped at every turn, so they always describe the current leg.
    /// A bounce count of -1 bounces forever.
    /// </remarks>
    /// <typeparam name="T">The type of the interpolated value.</typeparam>
    public abstract class Tween<T>
    {
        #region Fields

        private int bouncesLeft;
        private int elapsed;
        private Action onStop;
        private int wait;

        #endregion Fields

        #region Properties

        /// <summary>Gets or sets the wait, in milliseconds, between the legs of a bouncing tween.</summary>
        public int BounceDelay { get; set; }

        /// <summary>Gets the value at the current time.</summary>
        public T CurrentValue { get; private set; }

        /// <summary>Gets or sets the wait, in milliseconds, before the tween starts moving after each Start.</summary>
        public int Delay { get; set; }

        /// <summary>Gets the duration of one leg in milliseconds.</summary>
        public int Duration { get; private set; }

        /// <summary>Gets the end value of the current leg.</summary>
        public T EndValue { get; private set; }

        /// <summary>Gets a value indicating whether the tween is running or paused.</summary>
        public bool IsRunning => State != RunningState.Stopped;

        /// <summary>Gets the start value of the current leg.</summary>
        public T StartValue { get; private set; }

        /// <summary>Gets the running state.</summary>
        public RunningState State { get; private set; }

        /// <summary>Gets the easing style.</summary>
        public TweenStyle Style { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>Returns the eased progress (0 to 1) for the linear progress t (0 to 1).</summary>
        private static float Ease(TweenStyle style, float t)
        {
            switch (style)
            {
                case TweenStyle.QuadraticEaseIn: return EaseIn(t, 2);
                case TweenStyle.QuadraticEaseOut: return EaseOut(t, 2);
                case TweenStyle.QuadraticEaseInOut: return EaseInOut(t, 2);
                case TweenStyle.CubicEaseIn: return EaseIn(t, 3);
                case TweenStyle.CubicEaseOut: return EaseOut(t, 3);
                case TweenStyle.CubicEaseInOut: return EaseInOut(t, 3);
                case TweenStyle.QuarticEaseIn: return EaseIn(t, 4);
                case TweenStyle.QuarticEaseOut: return EaseOut(t, 4);
                case TweenStyle.QuarticEaseInOut: return EaseInOut(t, 4);
                case TweenStyle.QuinticEaseIn: return EaseIn(t, 5);
                case TweenStyle.QuinticEaseOut: return EaseOut(t, 5);
                case TweenStyle.QuinticEaseInOut: return EaseInOut(t, 5);
                case TweenStyle.SineEaseIn: return 1f - (float)Math.Cos(t * MathHelper.PiOver2);
                case TweenStyle.SineEaseOut: return (float)Math.Sin(t * MathHelper.PiOver2);
                case TweenStyle.SineEaseInOut: return (1f - (float)Math.Cos(t * MathHelper.Pi)) / 2f;
                // The power styles use the next power after the quintic ones.
                case TweenStyle.PowerEaseIn: return EaseIn(t, 6);
                case TweenStyle.PowerEaseOut: return EaseOut(t, 6);
                case TweenStyle.PowerEaseInOut: return EaseInOut(t, 6);
                default: return t;
            }
        }

        private static float EaseIn(float t, int power) => (float)Math.Pow(t, power);

        private static float EaseOut(float t, int power) => 1f - (float)Math.Pow(1f - t, power);

        private static float EaseInOut(float t, int power)
            => t < 0.5f ? (float)Math.Pow(2 * t, power) / 2f : 1f - (float)Math.Pow(2 - 2 * t, power) / 2f;

        /// <summary>Interpolates between two values.</summary>
        protected abstract T Lerp(T startValue, T endValue, float progress);

        /// <summary>Pauses a running tween.</summary>
        public void Pause()
        {
            if (State == RunningState.Running)
                State = RunningState.Paused;
        }

        /// <summary>Moves the current leg to a random point of its duration.</summary>
        public void RandomizeTime()
        {
            if (Duration > 0)
            {
                elapsed = GameHelper.RandomNext(0, Duration);
                CurrentValue = Lerp(StartValue, EndValue, Ease(Style, elapsed / (float)Duration));
            }
        }

        /// <summary>Resumes a paused tween.</summary>
        public void Resume()
        {
            if (State == RunningState.Paused)
                State = RunningState.Running;
        }

        public void Start(TweenStyle style, T startValue, T endValue, int duration)
        {
            Start(style, startValue, endValue, duration, 0, null);
        }

        public void Start(TweenStyle style, T startValue, T endValue, int duration, int bounceCount)
        {
            Start(style, startValue, endValue, duration, bounceCount, null);
        }

        public void Start(TweenStyle style, T startValue, T endValue, int duration, Action onStop)
        {
            Start(style, startValue, endValue, duration, 0, onStop);
        }

        /// <summary>
        /// Starts (or restarts) the tween. A pending onStop of an earlier run is dropped.
        /// </summary>
        /// <param name="style">The easing style.</param>
        /// <param name="startValue">The start value.</param>
        /// <param name="endValue">The end value.</param>
        /// <param name="duration">The duration of one leg in milliseconds.</param>
        /// <param name="bounceCount">The number of legs run back after the first one; -1 for endless.</param>
        /// <param name="onStop">Called when the tween completes, or is stopped with <see cref="StopTweenBehavior.ForceComplete"/>.</param>
        public void Start(TweenStyle style, T startValue, T endValue, int duration, int bounceCount, Action onStop)
        {
            if (duration < 0)
                throw new ArgumentOutOfRangeException(nameof(duration), "Duration must be equal or greater than zero.");

            Style = style;
            StartValue = startValue;
            EndValue = endValue;
            CurrentValue = startValue;
            Duration = duration;
            bouncesLeft = bounceCount;
            this.onStop = onStop;
            elapsed = 0;
            wait = Delay;
            State = RunningState.Running;
        }

        /// <summary>Stops the tween where it is; onStop is not called.</summary>
        public void Stop()
        {
            Stop(StopTweenBehavior.AsIs);
        }

        /// <summary>Stops the tween. ForceComplete jumps to the value the tween would end on and calls onStop.</summary>
        public void Stop(StopTweenBehavior behavior)
        {
            if (State == RunningState.Stopped)
                return;

            State = RunningState.Stopped;
            var callback = onStop;
            onStop = null;
            if (behavior == StopTweenBehavior.ForceComplete)
            {
                // An odd number of legs still to run would end on the start value of this leg.
                CurrentValue = bouncesLeft > 0 && bouncesLeft % 2 == 1 ? Lerp(StartValue, EndValue, 0f) : Lerp(StartValue, EndValue, 1f);
                callback?.Invoke();
            }
        }

        /// <summary>Advances the tween.</summary>
        public void Update(GameTime gameTime)
        {
            if (State != RunningState.Running)
                return;

            int time = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (wait > 0)
            {
                wait -= time;
                if (wait > 0)
                    return;
                time = -wait;
                wait = 0;
            }

            elapsed += time;
            if (elapsed < Duration)
            {
                CurrentValue = Lerp(StartValue, EndValue, Ease(Style, elapsed / (float)Duration));
                return;
            }

            CurrentValue = Lerp(StartValue, EndValue, 1f);
            if (bouncesLeft != 0)
            {
                // Turn around: the next leg runs from this leg's end back to its start.
                if (bouncesLeft > 0)
                    bouncesLeft--;
                var start = StartValue;
                StartValue = EndValue;
                EndValue = start;
                elapsed = 0;
                wait = BounceDelay;
                return;
            }

            // The state is set before the callback, so the callback may start the tween again.
            State = RunningState.Stopped;
            var callback = onStop;
            onStop = null;
            callback?.Invoke();
        }

        #endregion Methods
    }
}
