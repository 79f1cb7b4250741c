/*
 * Degradation behaviors: none, by ammo, or by unit.
 */
namespace NineWitches {
	public enum DegradationBehavior {
		None,
		Ammo,
		Unit
	}
}
