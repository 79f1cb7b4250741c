/*
 * A session-context "song N" command that checks the name when built and registers it with the
 * sound engine when executed.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("song", CodingContext.Session)]
    internal sealed class SongCommand : NonAwaitableCommand
    {
        internal SongCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 1)
        {
            CheckName(0);
        }

        protected override void OnExecute()
        {
            TinyEngine.SoundEngine.RegisterSong(Args.Clauses[0]);
        }
    }
}
