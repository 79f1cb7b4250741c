/*
 * Handles "stop-song", which takes no clauses and calls StopSong on the sound engine.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("stop-song", CodingContext.Execution)]
    internal sealed class StopSongCommand : NonAwaitableCommand
    {
        internal StopSongCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 0)
        {
        }

        protected override void OnExecute()
        {
            TinyEngine.SoundEngine.StopSong();
        }
    }
}
