/*
 * Soul kinds: lost or evil, with Lost as the default.
 */
namespace NineWitches {
	public enum SoulKind {
		Lost,
		Evil
	}
}
