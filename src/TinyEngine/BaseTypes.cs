/*
 * Basic layout and lifecycle enums: horizontal and vertical alignment, load states, and nine
 * anchor points of a rectangle.
 */
namespace TinyEngine
{
	public enum HorizontalAlignment
	{
		Left,
		Center,
		Right,
	}

	public enum LoadState
	{
		Unloaded,
		Initializing,
		Initialized,
		LoadingContent,
		UnloadingContent,
		Loaded
	}

	/// <summary>
	/// Points run row by row, top to bottom and left to right, so values 0 to 8 form a 3x3 grid;
	/// for example Middle is 4.
	/// </summary>
	public enum RectanglePoint
	{
		LeftTop,
		Top,
		RightTop,
		Left,
		Middle,
		Right,
		LeftBottom,
		Bottom,
		RightBottom,
	}

	public enum VerticalAlignment
	{
		Top,
		Center,
		Bottom,
	}
}
