/*
 * Creature agility levels; Average is first, so it is the default.
 */
namespace NineWitches {
	public enum CreatureAgility {
		Average,
		Slow,
		Fast
	}
}
