/*
 * Kinds of blood: none, human or creature.
 */
namespace NineWitches {
	public enum BloodKind {
		None,
		Human,
		Creature
	}
}
