/*
 * Looks up sound cues by name in the session's content library. Play returns null and Stop does
 * nothing when no cue is found.
 */
using TinyEngine;

namespace NineWitches
{
	internal static class SoundHelper
	{
		internal static SoundCue GetSoundCue(string name)
		{
			return NWGame.Session.ContentLibrary.GetSoundCue(name);
		}

		internal static SoundCue GetSoundCue(SoundCueName name)
		{
			// The enum member's name is the lookup key.
			return NWGame.Session.ContentLibrary.GetSoundCue(name.ToString());
		}

		internal static SoundCueInstance Play(SoundCueName name)
		{
			var soundCue = GetSoundCue(name);
			return soundCue == null ? null : soundCue.Play();
		}

		internal static void Stop(SoundCueName name)
		{
			var soundCue = GetSoundCue(name);
			if (soundCue != null)
			{
				soundCue.Stop();
			}
		}
	}
}
