/*
 * Hold styles: one hand or two hands.
 */
namespace NineWitches {
	public enum HoldStyle {
		OneHand,
		TwoHands
	}
}
