/*
 * Script statement "pause-sounds", taking no clauses or flags, that calls PauseSounds on the
 * TinyEngine sound engine when executed.
 */
using TinyEngine;

namespace SylaTo.Scripting
{
    [TinyStatement("pause-sounds")]
    sealed class PauseSoundsCommand : NonAwaitableCommand
    {
        internal PauseSoundsCommand(Script script, string source, StatementArgs args) : base(script, source, args) { }

        protected override void OnExecute()
        {
            SoundEngine.PauseSounds();
        }
    }
}
