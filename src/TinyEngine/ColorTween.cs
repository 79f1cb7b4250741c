using Microsoft.Xna.Framework;
using System;

namespace TinyEngine
{
    /// <summary>
    /// Used to change colors by smooth interpolation between two values.
    /// <para>To avoid chanigng color object is preferable to increment or decrement two color objects.</para>
    /// </summary>
    public sealed class ColorTween : Tween<Color>
    {
        /// <summary>
        /// Each channel is interpolated separately by Color.Lerp. Progress 0 gives startValue and
        /// progress 1 gives endValue.
        /// </summary>
        protected override Color Lerp(Color startValue, Color endValue, float progress)
        {
            return Color.Lerp(startValue, endValue, progress);
        }

        /// <summary>
        /// Creates a new color slider and attaches it to handle color smooth change.
        /// </summary>
        /// <param name="style">A value indicating the algorithm used to calculate interpolation.</param>
        /// <param name="startValue">Start color.</param>
        /// <param name="endValue">Target color.</param>
        /// <param name="duration">Duration in milliseconds.</param>
        public static ColorTween StartNew(TweenStyle style, Color startValue, Color endValue, int duration)
        {
            // No bounces and no completion callback.
            return StartNew(style, startValue, endValue, duration, 0, null);
        }

        /// <summary>
        /// Creates a new color slider and attaches it to handle color smooth change.
        /// </summary>
        /// <param name="style">A value indicating the algorithm used to calculate interpolation.</param>
        /// <param name="startValue">Start color.</param>
        /// <param name="endValue">Target color.</param>
        /// <param name="duration">Duration in milliseconds.</param>
        /// <param name="bounceCount">Number of in and out bounces to perform. Set to 0 for default behaviour.</param>
        public static ColorTween StartNew(TweenStyle style, Color startValue, Color endValue, int duration, int bounceCount)
        {
            return StartNew(style, startValue, endValue, duration, bounceCount, null);
        }

        /// <summary>
        /// Creates a new color slider and attaches it to handle color smooth change.
        /// </summary>
        /// <param name="style">A value indicating the algorithm used to calculate interpolation.</param>
        /// <param name="startValue">Start color.</param>
        /// <param name="endValue">Target color.</param>
        /// <param name="duration">Duration in milliseconds.</param>
        /// <param name="onStop">Delegate to call when the interpolation is completed.</param>
        public static ColorTween StartNew(TweenStyle style, Color startValue, Color endValue, int duration, Action onStop)
        {
            // This overload requires a callback. Use an overload without onStop to run without
            // one.
            if (onStop == null) throw new ArgumentNullException(nameof(onStop));
            return StartNew(style, startValue, endValue, duration, 0, onStop);
        }

        /// <summary>
        /// Creates a new color slider and attaches it to handle floating color smooth change.
        /// </summary>
        /// <param name="style">The slider style.</param>
        /// <param name="startValue">Start color.</param>
        /// <param name="endValue">Target color.</param>
        /// <param name="duration">Duration in milliseconds.</param>
        /// <param name="bounceCount">Number of in and out bounces to perform. Set to 0 for default behaviour.</param>
        /// <param name="onStop">Delegate to call when the interpolation is completed.</param>
        public static ColorTween StartNew(TweenStyle style, Color startValue, Color endValue, int duration, int bounceCount, Action onStop)
        {
            // Start is called before the tween is returned. Timing and bounce handling come from
            // the Tween base class.
            var slider = new ColorTween();
            slider.Start(style, startValue, endValue, duration, bounceCount, onStop);
            return slider;
        }
    }
}
