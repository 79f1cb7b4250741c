/*
 * UI message alignment: top of the screen, or bottom.
 */
namespace NineWitches
{
	public enum UIMessageAlignment
	{
		Top,
		Bottom,
	}
}
