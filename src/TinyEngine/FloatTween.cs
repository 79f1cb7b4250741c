/*
 * Tweens a float by MathHelper.Lerp between the two values, rounding each result when Decimals is
 * set. Every StartNew overload ends in the six-parameter one, which creates a tween and calls
 * Start. Omitted arguments become zero bounces and no callback.
 */
using System;
using Microsoft.Xna.Framework;

namespace TinyEngine
{
    /// <summary>
    /// Tweens a float. When Decimals is zero or more, each result is rounded to that many decimals;
    /// the default of -1 leaves values unrounded.
    /// </summary>
    public sealed class FloatTween : Tween<float>
    {
        public int Decimals { get; set; } = -1;

        protected override float Lerp(float startValue, float endValue, float progress)
        {
            float value = MathHelper.Lerp(startValue, endValue, progress);
            // With Decimals 1, progress 0.333 from 0 to 1 gives 0.333, returned as 0.3.
            if (Decimals >= 0) value = GameHelper.Round(value, Decimals);
            return value;
        }

        public static FloatTween StartNew(TweenStyle style, float startValue, float endValue, int duration)
        {
            return StartNew(style, startValue, endValue, duration, 0, null);
        }

        public static FloatTween StartNew(TweenStyle style, float startValue, float endValue, int duration, int bounceCount)
        {
            return StartNew(style, startValue, endValue, duration, bounceCount, null);
        }

        public static FloatTween StartNew(TweenStyle style, float startValue, float endValue, int duration, Action onStop)
        {
            // Only this overload rejects a null callback; the six-parameter one passes null on to
            // Start.
            if (onStop == null) throw new ArgumentNullException(nameof(onStop));
            return StartNew(style, startValue, endValue, duration, 0, onStop);
        }

        public static FloatTween StartNew(TweenStyle style, float startValue, float endValue, int duration, int bounceCount, Action onStop)
        {
            var tween = new FloatTween();
            tween.Start(style, startValue, endValue, duration, bounceCount, onStop);
            return tween;
        }
    }
}
