/*
 * Names thirty songs by identifier, with MainMenu as the zero default; declared order sets the
 * numeric values, so inserting a member shifts every later value.
 */
namespace NineWitches {
	public enum SongName {
		MainMenu,
		MusicBox,
		Goosebumps,
		TheResidence,
		HolyChurch,
		Lagoon,
		OverMyBody,
		Nuts,
		KeepMoving,
		OperationZelluloid,
		Selenite,
		Sauerkraut,
		TheForest,
		TheSmellOfGuns,
		Sundae,
		TheCurseOfTheDarkMoon,
		TheDownfall,
		GoodbyeSundae,
		String1,
		String2,
		String3,
		BrewerySong1,
		BrewerySong2,
		FlashbackIn,
		FlashbackOut,
		TheSmellOfDeath,
		TheAvengingMimeRises,
		Evacuation,
		TheCaves,
		EklipseFest
	}
}
