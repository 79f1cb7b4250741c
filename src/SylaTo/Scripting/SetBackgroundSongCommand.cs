/*
 * A script command that assigns the session's background song name, checked once when the
 * statement is built.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("set-background-song", CodingContext.Any)]
    internal sealed class SetBackgroundSongCommand : NonAwaitableCommand
    {
        private readonly string songName;

        internal SetBackgroundSongCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 1)
        {
            // The literal clause "null" clears the song; it is mapped to a real null before
            // CheckSongName sees it.
            songName = Args.Clauses[0] == "null" ? null : Args.Clauses[0];
            CheckSongName(songName);
        }

        protected override void OnExecute()
        {
            GameSession.Current.BackgroundSongName = songName;
        }
    }
}
