/*
 * Script statement "resume-music", taking no clauses or flags, that calls ResumeMusic on the
 * TinyEngine sound engine when executed.
 */
using TinyEngine;

namespace SylaTo.Scripting
{
    [TinyStatement("resume-music")]
    sealed class ResumeMusicCommand : NonAwaitableCommand
    {
        internal ResumeMusicCommand(Script script, string source, StatementArgs args) : base(script, source, args) { }

        protected override void OnExecute()
        {
            SoundEngine.ResumeMusic();
        }
    }
}
