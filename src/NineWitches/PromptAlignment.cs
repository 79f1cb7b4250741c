/*
 * Prompt alignment: top or bottom.
 */
namespace NineWitches {
	public enum PromptAlignment {
		Top,
		Bottom
	}
}
