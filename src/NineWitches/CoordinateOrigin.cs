/*
 * Tells whether coordinates are given as relative or absolute.
 */
namespace NineWitches {
	public enum CoordinateOrigin {
		Relative,
		Absolute
	}
}
