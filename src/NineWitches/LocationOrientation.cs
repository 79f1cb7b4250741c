/*
 * Location orientations: default, left or right.
 */
namespace NineWitches {
	public enum LocationOrientation {
		Default,
		Left,
		Right
	}
}
