/*
 * Bit flags for interactive thing settings, with values one and two.
 */
using System;

namespace NineWitches {
	[Flags()]
	public enum InteractiveThingSettings {
		Hotspot = 1,
		NoInteractionFrame = 2
	}
}
