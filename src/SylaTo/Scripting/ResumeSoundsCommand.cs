/*
 * Script statement "resume-sounds", taking no clauses or flags, that calls ResumeSounds on the
 * TinyEngine sound engine when executed.
 */
using TinyEngine;

namespace SylaTo.Scripting
{
    [TinyStatement("resume-sounds")]
    sealed class ResumeSoundsCommand : NonAwaitableCommand
    {
        internal ResumeSoundsCommand(Script script, string source, StatementArgs args) : base(script, source, args) { }

        protected override void OnExecute()
        {
            SoundEngine.ResumeSounds();
        }
    }
}
