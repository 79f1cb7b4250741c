/*
 * Master volume channels, plus flags for audio fading on transitions; All equals 3, FadeSounds |
 * FadeMusic.
 */
using System;

namespace TinyEngine
{
	public enum MasterVolume
	{
		Sound,
		Music,
	}

	[Flags]
	public enum TransitionAudioBehaviors
	{
		None = 0,
		FadeSounds = 1,
		FadeMusic = 2,
		All = 3,
	}
}
