/*
 * Menu styles: main menu or pause menu.
 */
namespace NineWitches {
	public enum MenuStyle {
		Main,
		Pause,
	}
}
