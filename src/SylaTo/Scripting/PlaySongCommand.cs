/*
 * Script statement "play-song <name>" that starts a song through the sound engine, where the
 * literal name "null" becomes a null song name that is passed on to SoundEngine.PlaySong. If the
 * same non-null song is already playing, only MediaPlayer.IsRepeating is updated from the looped
 * flag and playback is not restarted.
 */
using Microsoft.Xna.Framework.Media;
using TinyEngine;

namespace SylaTo.Scripting
{
    [TinyStatement("play-song")]
    sealed class PlaySongCommand : NonAwaitableCommand
    {
        readonly string songName;

        internal PlaySongCommand(Script script, string source, StatementArgs args) : base(script, source, args, 1,
            Statement.BackgroundFlag, Statement.FadeFlag, Statement.LoopedFlag, Statement.RandomFlag)
        {
            songName = (Args.Clauses[0] == "null") ? null : Args.Clauses[0];
            CheckSongName(songName);
            Parser.ParseInt32Flag(this, Statement.FadeFlag);
        }

        protected override void OnExecute()
        {
            if ((TinyEngine.SoundEngine.CurrentSong?.Name == songName) && (songName != null) &&
                (TinyEngine.SoundEngine.MusicState == Microsoft.Xna.Framework.Media.MediaState.Playing))
            {
                MediaPlayer.IsRepeating = HasFlag(Statement.LoopedFlag);
                return;
            }

            int fadeTimeMs = Parser.ParseInt32Flag(this, Statement.FadeFlag, 0);
            // The random flag becomes a start position of -1 instead of 0, and PlaySong receives
            // it unchanged.
            long startPositionMs = HasFlag(Statement.RandomFlag) ? -1L : 0L;
            SoundEngine.PlaySong(songName, HasFlag(Statement.LoopedFlag), startPositionMs, fadeTimeMs);
            // With the background flag the session records this song name, which may be null.
            if (HasFlag(Statement.BackgroundFlag))
                GameSession.Current.BackgroundSongName = songName;
        }
    }
}
