/*
 * Distinguishes the two collider kinds: holes versus obstacles.
 */
namespace NineWitches {
	public enum ColliderKind {
		Hole,
		Obstacle
	}
}
