/*
 * Explosion magnitudes declared in order from Small to Large.
 */
namespace NineWitches {
	public enum ExplosionMagnitude {
		Small,
		Medium,
		Large
	}
}
