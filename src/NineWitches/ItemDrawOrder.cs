/*
 * Draws an item either behind or over the arms.
 */
namespace NineWitches {
	public enum ItemDrawOrder {
		BehindArms,
		OverArms
	}
}
