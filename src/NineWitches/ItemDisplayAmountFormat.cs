/*
 * Shows an item amount either as a count or a percent.
 */
namespace NineWitches {
	public enum ItemDisplayAmountFormat {
		Count,
		Percent
	}
}
