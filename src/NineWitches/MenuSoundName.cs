/*
 * Names nine menu sound identifiers.
 */
namespace NineWitches {
	public enum MenuSoundName {
		InputError,
		MenuBack,
		MenuNavigation,
		MenuChangeValue,
		Laughs2,
		OpenMessageBox,
		MenuSelection,
		Maschinen,
		MenuButtonFart
	}
}
