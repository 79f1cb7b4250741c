/*
 * Body sizes declared from Tiny to Huge, so numeric order follows size.
 */
namespace NineWitches {
	public enum BodySize {
		Tiny,
		Small,
		Average,
		Large,
		Huge
	}
}
