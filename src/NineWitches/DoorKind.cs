/*
 * Door kinds: wooden, metal and heavy metal.
 */
namespace NineWitches {
	public enum DoorKind {
		Wooden,
		Metal,
		HeavyMetal
	}
}
