/*
 * Enums for animation and text: playback direction, character casing, fade mode and state, frame
 * positions to jump to, and tween easing styles.
 */
namespace TinyEngine
{
	public enum AnimationDirection
	{
		Forward,
		Reverse,
	}

	public enum CharacterCasing
	{
		Normal,
		Lower,
		Upper,
	}

	public enum FadeMode
	{
		In,
		Out,
	}

	/// <summary>
	/// Unlike FadeMode, FadeState has None as its zero value, so a default instance means no fade.
	/// </summary>
	public enum FadeState
	{
		None,
		In,
		Out,
	}

	public enum FramePosition
	{
		FirstFrame,
		NextFrame,
		PreviousFrame,
		LastFrame,
		RandomFrame,
	}

	public enum TweenStyle
	{
		Linear,
		QuadraticEaseIn,
		QuadraticEaseOut,
		QuadraticEaseInOut,
		CubicEaseIn,
		CubicEaseOut,
		CubicEaseInOut,
		QuarticEaseIn,
		QuarticEaseOut,
		QuarticEaseInOut,
		QuinticEaseIn,
		QuinticEaseOut,
		QuinticEaseInOut,
		SineEaseIn,
		SineEaseOut,
		SineEaseInOut,
		PowerEaseIn,
		PowerEaseOut,
		PowerEaseInOut,
	}
}
