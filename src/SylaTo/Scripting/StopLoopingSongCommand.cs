/*
 * Handles "stop-looping-song", which turns off MediaPlayer repetition so the song does not restart
 * on its own. It does not halt the song that is playing.
 */
namespace SylaTo.Scripting
{
    using Microsoft.Xna.Framework.Media;

    [TinyStatement("stop-looping-song", CodingContext.Execution)]
    internal sealed class StopLoopingSongCommand : NonAwaitableCommand
    {
        internal StopLoopingSongCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 0)
        {
        }

        protected override void OnExecute()
        {
            MediaPlayer.IsRepeating = false;
        }
    }
}
