/*
 * Frame sizes declared in order from None through XL.
 */
namespace NineWitches {
	public enum FrameSize {
		None,
		Small,
		Medium,
		Large,
		XL
	}
}
