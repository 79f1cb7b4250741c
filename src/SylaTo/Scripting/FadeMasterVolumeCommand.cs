/*
 * Lets a script fade the music or sound master volume in or out over a given duration, optionally
 * toward a final volume. The constructor checks all three clauses and the flag, and keeps only the
 * resolved volume channel. Execution parses the mode, duration and final volume again. IsAwaiting
 * then holds the script until the engine reports that channel's fade has finished.
 */
using TinyEngine;

namespace SylaTo.Scripting
{
    [TinyStatement("fade-master-volume", CodingContext.Execution)]
    internal sealed class FadeMasterVolumeCommand : AwaitableCommand
    {
        private const string FinalVolumeFlag = "#final-volume";
        /// <summary>
        /// Resolved once when the statement is built, because IsAwaiting reads it on every poll.
        /// </summary>
        private readonly MasterVolume masterVolume;

        internal FadeMasterVolumeCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 3, FinalVolumeFlag)
        {
            // Clauses are, in order, the volume channel, the fade mode and the duration.
            this.masterVolume = Parser.ParseEnum<MasterVolume>(this, args.Clauses[0]);
            Parser.ParseEnum<FadeMode>(this, args.Clauses[1]);
            Parser.ParseInt32(this, args.Clauses[2]);
            Parser.ParseFloatFlag(this, FinalVolumeFlag);
        }

        protected override void OnExecute()
        {
            FadeMode fadeMode = Parser.ParseEnum<FadeMode>(this, Args.Clauses[1]);
            int duration = Parser.ParseInt32(this, Args.Clauses[2]);
            // Without the flag a fade in targets 1 and a fade out targets 0, so each fade runs to
            // the natural end of its direction.
            float finalVolume = Parser.ParseFloatFlag(this, FinalVolumeFlag, fadeMode == FadeMode.In ? 1 : 0);

            if (fadeMode == FadeMode.In)
            {
                SoundEngine.FadeIn(this.masterVolume, duration, finalVolume);
            }
            else
            {
                SoundEngine.FadeOut(this.masterVolume, duration, finalVolume);
            }
        }

        public override bool IsAwaiting
        {
            get
            {
                // The script waits only while the fade state of the channel this command started
                // is not None. A channel other than Music or Sound never waits.
                return (this.masterVolume == MasterVolume.Music && SoundEngine.MusicFadeState != FadeState.None) ||
                (this.masterVolume == MasterVolume.Sound && SoundEngine.SoundFadeState != FadeState.None);
            }
        }
    }
}
