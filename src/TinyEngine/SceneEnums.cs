/*
 * Scene setting flags are powers of two combined with |; for example Gameplay | PauseMusic is 72.
 * The file also holds the scene load states.
 */
using System;

namespace TinyEngine
{
	[Flags]
	public enum SceneSettings
	{
		None = 0,
		Background = 1,
		KeepPreviousScenesAlive = 2,
		HiddenWhileInactive = 4,
		Gameplay = 8,
		NoInput = 16,
		Menu = 32,
		PauseMusic = 64,
	}

	public enum SceneState
	{
		Unloaded,
		Initializing,
		LoadingContent,
		UnloadingContent,
		Loaded,
	}
}
