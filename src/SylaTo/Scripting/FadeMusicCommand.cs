/*
 * Lets a script fade the music channel in or out over a duration. The command waits while the
 * engine's music fade state is not None.
 */
using TinyEngine;

namespace SylaTo.Scripting
{
    [TinyStatement("fade-music", CodingContext.Execution)]
    internal sealed class FadeMusicCommand : AwaitableCommand
    {
        internal FadeMusicCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 2)
        {
            // Clause 0 is the fade mode and clause 1 the duration. Both are checked here and
            // parsed again in OnExecute.
            Parser.ParseEnum<FadeMode>(this, args.Clauses[0]);
            Parser.ParseInt32(this, args.Clauses[1]);
        }

        protected override void OnExecute()
        {
            FadeMode fadeMode = Parser.ParseEnum<FadeMode>(this, Args.Clauses[0]);
            int duration = Parser.ParseInt32(this, Args.Clauses[1]);

            // Any mode other than In is treated as a fade out.
            if (fadeMode == FadeMode.In)
            {
                SoundEngine.FadeIn(MasterVolume.Music, duration);
            }
            else
            {
                SoundEngine.FadeOut(MasterVolume.Music, duration);
            }
        }

        public override bool IsAwaiting
        {
            get
            {
                // This only checks the music channel's fade state. A music fade started by any
                // other statement also keeps the script waiting.
                return SoundEngine.MusicFadeState != FadeState.None;
            }
        }
    }
}
