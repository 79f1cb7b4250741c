/*
 * Marker sizes declared in order from Small to Large.
 */
namespace NineWitches {
	public enum MarkerSize {
		Small,
		Medium,
		Large
	}
}
