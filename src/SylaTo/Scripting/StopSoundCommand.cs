/*
 * Handles "stop-sound N", which stops the named cue. With a fade flag, it instead fades the cue
 * out over the flag's integer time. The flag is parsed at construction only to validate it.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("stop-sound", CodingContext.Execution)]
    internal sealed class StopSoundCommand : NonAwaitableCommand
    {
        internal StopSoundCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 1, FadeFlag)
        {
            CheckName(0);
            Parser.ParseInt32Flag(this, FadeFlag);
        }

        protected override void OnExecute()
        {
            TinyEngine.SoundCue cue = GetSoundCue(Args.Clauses[0]);
            // An unknown cue name makes the command a no-op at run time.
            if (cue != null)
            {
                if (HasFlag(FadeFlag))
                {
                    int fadeOutTime = Parser.ParseInt32Flag(this, FadeFlag);
                    cue.FadeOut(fadeOutTime);
                }
                else
                {
                    cue.Stop();
                }
            }
        }
    }
}
