/*
 * Lock kinds, with None as the zero default.
 */
namespace NineWitches {
	public enum LockKind {
		None,
		Key,
		Latch,
		ElectronicMechanism
	}
}
