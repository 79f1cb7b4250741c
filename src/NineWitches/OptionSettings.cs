/*
 * Bit flags for option behaviour; values are powers of two and combine freely.
 */
using System;

namespace NineWitches
{
	[Flags]
	public enum OptionSettings
	{
		None = 0,
		Available = 1,
		Block = 2,
		Curse = 4,
		CurseSecret = 8,
		ForceOption = 16,
		Repeat = 32,
		PopBlock = 64,
		Quit = 128,
		RestorePoint = 256,
		Unavailable = 512
	}
}
