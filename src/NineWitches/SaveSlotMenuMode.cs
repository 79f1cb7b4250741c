/*
 * Whether the save slot menu loads or saves.
 */
namespace NineWitches {
	public enum SaveSlotMenuMode {
		Load,
		Save
	}
}
