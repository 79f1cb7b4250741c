/*
 * Bit flags for option settings: once, quit and pop block.
 */
using System;

namespace NineWitches {
	[Flags()]
	public enum OptionSettings {
		Once = 1,
		Quit = 2,
		PopBlock = 4
	}
}
