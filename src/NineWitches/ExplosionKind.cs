/*
 * Explosion kinds: fire, dark particles and mine.
 */
namespace NineWitches {
	public enum ExplosionKind {
		Fire,
		DarkParticles,
		Mine
	}
}
