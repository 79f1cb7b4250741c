/*
 * Lets a script fade in one named sound cue. The constructor checks the cue name and the optional
 * duration flag when the statement is built. Execution resolves the cue again, does nothing if it
 * is not found, and starts the fade without holding the script.
 */
using Microsoft.Xna.Framework.Audio;
using TinyEngine;

namespace SylaTo.Scripting
{
    [TinyStatement("fade-in-soundcue", CodingContext.Execution)]
    internal sealed class FadeInSoundCueCommand : NonAwaitableCommand
    {
        internal FadeInSoundCueCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 1, Statement.DurationFlag)
        {
            CheckName(0);
            Parser.ParseInt32Flag(this, Statement.DurationFlag);
        }

        protected override void OnExecute()
        {
            SoundCue cue = GetSoundCue(Args.Clauses[0]);
            if (cue == null)
            {
                return;
            }

            // When the duration flag is absent the fade uses 1000 as its default.
            int duration = Parser.ParseInt32Flag(this, Statement.DurationFlag, 1000);
            cue.FadeIn(duration);
        }
    }
}
