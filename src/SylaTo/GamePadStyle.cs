/*
 * Three gamepad button styles, one per console family named by the members.
 */
namespace SylaTo
{
	public enum GamePadStyle
	{
		XboxOne,
		PlayStation4,
		NintendoSwitch,
	}
}
