/*
 * Exit auto-layout directions; Manual is the zero default, then four directions.
 */
namespace NineWitches {
	public enum ExitAutoLayoutDirection {
		Manual,
		Left,
		Right,
		Up,
		Down
	}
}
