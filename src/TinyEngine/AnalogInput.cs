/*
 * Three two-valued enums: analog button side, gamepad stick, and on/off switch state.
 */
namespace TinyEngine
{
	public enum AnalogButtonSide
	{
		Left,
		Right,
	}

	public enum GamePadStick
	{
		Left,
		Right,
	}

	public enum SwitchState
	{
		Off,
		On,
	}
}
