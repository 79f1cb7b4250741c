/*
 * Bit flags for character state capabilities, each a distinct power of two.
 */
using System;

namespace NineWitches {
	[Flags()]
	public enum CharacterStateCapabilities {
		CanMove = 1,
		CanTakeDamage = 2,
		CanRenderArms = 4,
		NoShadow = 8,
		WaitForCompletion = 16
	}
}
