/*
 * Curse stages from Inactive through two pre-eclipse stages to Eclipse.
 */
namespace NineWitches {
	public enum CurseState {
		Inactive,
		PreEclipse1,
		PreEclipse2,
		Eclipse
	}
}
