/*
 * Bit flags for HUD scene settings; None is zero and the rest combine bitwise.
 */
using System;
using TinyEngine;

namespace NineWitches {
	[Flags()]
	public enum HUDSceneSettings {
		None = 0,
		PauseScene = 1,
		PauseMusic = 2,
		BackgroundShade = 4,
		NoButton = 8,
		Closeup = 16,
		DoNotStopAvatar = 32,
		AllowedDuringOutcome = 64,
		Background = 128
	}
}
