/*
 * Movement styles: none, walking or floating.
 */
namespace NineWitches {
	public enum MovementStyle {
		None,
		Walk,
		Floating
	}
}
