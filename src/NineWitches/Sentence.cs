/*
 * Names five sentences by identifier, such as MoveBeads and SelectNumber.
 */
namespace NineWitches {
	public enum Sentence {
		MoveBeads,
		GoToOutskirts,
		PickupKey,
		PickupPhoto,
		SelectNumber
	}
}
