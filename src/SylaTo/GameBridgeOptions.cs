/*
 * Bit flags for bridge options; each is a distinct power of two, so Keyboard | WindowedMode equals
 * 17.
 */
using System;

namespace SylaTo
{
	[Flags]
	public enum GameBridgeOptions
	{
		Keyboard = 1,
		GamePadStyles = 2,
		DetectControllerDisconnection = 4,
		SwitchActiveUser = 8,
		WindowedMode = 16,
		DefaultScreenshots = 32,
	}
}
