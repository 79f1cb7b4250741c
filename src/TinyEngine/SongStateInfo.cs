using System;

namespace TinyEngine
{
	/// <summary>
	/// The song playing and where, kept to resume it later (saved with a session).
	/// </summary>
	public sealed class SongStateInfo
	{
		public SongStateInfo(string songName, bool isRepeating, TimeSpan playPosition)
		{
			SongName = songName;
			IsRepeating = isRepeating;
			PlayPosition = playPosition;
		}

		public string SongName { get; }

		public bool IsRepeating { get; }

		public TimeSpan PlayPosition { get; }
	}
}
