/*
 * Input devices with explicit values: none, gamepad and keyboard.
 */
namespace NineWitches {
	public enum InputDevice {
		None = 0,
		Gamepad = 1,
		Keyboard = 2
	}
}
