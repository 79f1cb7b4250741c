/*
 * Slot states: empty, used or obsolete.
 */
namespace NineWitches {
	public enum SlotState {
		Empty,
		Used,
		Obsolete
	}
}
