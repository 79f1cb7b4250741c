/*
 * Script statement "fade" that starts the session's screen transition with a fade mode, an
 * optional duration and flags for sounds and music, and holds the script while the transition
 * runs.
 */
using TinyEngine;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement("fade", CodingContext.Execution)]
    internal sealed class FadeCommand : AwaitableCommand
    {
        internal FadeCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 1, DurationFlag, KeepSoundsFlag, MusicFlag)
        {
            // Both values are parsed here so that a bad mode or duration shows up when the
            // statement is built; OnExecute parses them again.
            Parser.ParseEnum<FadeMode>(this, 0);
            Parser.ParseInt32Flag(this, DurationFlag);
        }

        protected override void OnExecute()
        {
            var transition = NWGame.Session.ScreenTransition;
            // With no transition object nothing starts.
            if (transition is null)
                return;

            var mode       = Parser.ParseEnum<FadeMode>(this, 0);
            // When the duration flag is absent, 300 is used.
            var duration   = Parser.ParseInt32Flag(this, DurationFlag, 300);
            // The keep-sounds flag limits the transition to visuals; otherwise sounds fade too.
            var exclusions = HasFlag(KeepSoundsFlag) ? TransitionAudioBehaviors.None : TransitionAudioBehaviors.FadeSounds;
            
            // Music fading is added on top of whichever sound setting was chosen.
            if (HasFlag(MusicFlag))
                exclusions |= TransitionAudioBehaviors.FadeMusic;

            // The mapping is inverted: a fade out starts TransitionMode.In, and any other fade
            // mode starts TransitionMode.Out.
            transition.Start(mode == FadeMode.Out ? TransitionMode.In : TransitionMode.Out, duration, exclusions);
        }
        public override bool IsAwaiting => NWGame.Session.IsScreenTransitionRunning;
    }
}
