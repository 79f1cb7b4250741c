/*
 * Names of game session attributes, in alphabetical order except Guid, which comes last. Adding
 * new names after Guid leaves every existing integer value unchanged.
 */
using System;
using TinyEngine;

namespace SylaTo
{
	public enum GameSessionAttributeName
	{
		AllowSaving,
		AutoPlayBackgroundSong,
		BackgroundSongName,
		Chapter,
		EntryPoint,
		LastSaved,
		PlayTime,
		PreviousRoom,
		Room,
		SongIsRepeating,
		SongName,
		SongPlayPosition,
		Tags,
		TotalOutcomeCount,
		UnparentList,
		Version,
		Guid,
	}
}
