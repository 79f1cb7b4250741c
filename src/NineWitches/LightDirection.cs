/*
 * Light directions: center plus left, right, up and down.
 */
namespace NineWitches {
	public enum LightDirection {
		Center,
		Left,
		Right,
		Up,
		Down
	}
}
