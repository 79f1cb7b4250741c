/*
 * Font sets: default, Chinese and Japanese.
 */
namespace NineWitches {
	public enum FontSet {
		Default,
		Chinese,
		Japanese
	}
}
