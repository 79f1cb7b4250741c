/*
 * Bit flags for gameplay options; None is zero and every other value is a distinct power of two,
 * so options combine with bitwise OR.
 */
using System;
using TinyEngine;

namespace NineWitches {
	[Flags()]
	public enum GameplayOptions {
		None = 0,
		Menu = 1,
		Pillarbox = 2,
		Inventory = 4,
		SwitchCharacter = 8,
		Group = 16,
		Sensitivity = 32,
		Trance = 64,
		Dodge = 128,
		Worms = 256,
		PlayerCharacterInteraction = 512,
		Suggestion = 1024,
		JournalShortcut = 4096,
		Perception = 8192,
		SuggestibleSymbol = 16384,
	}
}
