using System;
using Microsoft.Xna.Framework;

namespace TinyEngine
{
	/// <summary>
	/// Tweens a Vector2 linearly between two values. When Decimals is zero or more, each result is
	/// rounded to that many decimals, so 0 snaps positions to whole units. The default of -1 leaves
	/// values unrounded.
	/// </summary>
	public sealed class Vector2Tween : Tween<Vector2>
	{
		// Private
		protected override Vector2 Lerp(Vector2 startValue, Vector2 endValue, float progress)
		{
			// Solve value between
			Vector2 value = Vector2.Lerp(startValue, endValue, progress);

			// Round value
			if (Decimals >= 0) value = GameHelper.Round(value, Decimals);

			return value;
		}

		// Public

		public int Decimals { get; set; } = -1;

		/// <summary>
		/// Create new Tween instance and start it.
		/// </summary>
		/// <param name="style">Animation style.</param>
		/// <param name="startValue">Start value</param>
		/// <param name="endValue">End value.</param>
		/// <param name="duration">Animation duration in milliseconds.</param>
		public static Vector2Tween StartNew(TweenStyle style, Vector2 startValue, Vector2 endValue, int duration)
		{
			// Starts with zero bounces and no stop callback.
			return StartNew(style, startValue, endValue, duration, 0, null);
		}

		/// <summary>
		/// Create new Tween instance and start it.
		/// </summary>
		/// <param name="style">Animation style.</param>
		/// <param name="startValue">Start value</param>
		/// <param name="endValue">End value.</param>
		/// <param name="duration">Animation duration in milliseconds.</param>
		/// <param name="bounceCount">Number of bounce (used only for Elatic and Bounce style).</param>
		public static Vector2Tween StartNew(TweenStyle style, Vector2 startValue, Vector2 endValue, int duration, int bounceCount)
		{
			return StartNew(style, startValue, endValue, duration, bounceCount, null);
		}

		/// <summary>
		/// Create new Tween instance and start it.
		/// </summary>
		/// <param name="style">Animation style.</param>
		/// <param name="startValue">Start value</param>
		/// <param name="endValue">End value.</param>
		/// <param name="duration">Animation duration in milliseconds.</param>
		/// <param name="onStop">Event fired when animation ends.</param>
		public static Vector2Tween StartNew(TweenStyle style, Vector2 startValue, Vector2 endValue, int duration, Action onStop)
		{
			// Only this overload rejects a null callback. To start without one, call the
			// six-argument overload.
			if (onStop == null) throw new ArgumentNullException(nameof(onStop));
			return StartNew(style, startValue, endValue, duration, 0, onStop);
		}

		/// <summary>
		/// Create new Tween instance and start it.
		/// </summary>
		/// <param name="style">Animation style.</param>
		/// <param name="startValue">Start value</param>
		/// <param name="endValue">End value.</param>
		/// <param name="duration">Animation duration in milliseconds.</param>
		/// <param name="bounceCount">Number of bounce (used only for Elatic and Bounce style).</param>
		/// <param name="onStop">Event fired when animation ends.</param>
		public static Vector2Tween StartNew(TweenStyle style, Vector2 startValue, Vector2 endValue, int duration, int bounceCount, Action onStop)
		{
			// Every call builds a fresh instance, so tweens started here never share state.
			var value = new Vector2Tween();
			value.Start(style, startValue, endValue, duration, bounceCount, onStop);
			return value;
		}
	}
}
