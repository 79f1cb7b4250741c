/*
 * Handles "soundcue N", which defines a named sound cue in the target content library using
 * optional flags for category, limit, looping, pan, pitch, pop mode, sound list and volume. Every
 * flag is parsed once at construction to validate it and again at execution to get its value. Both
 * places pass the same fallbacks: FX, 1, Cyclic and 1f, plus the cue name for the sound list.
 * Looping is a presence-only flag.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("soundcue", CodingContext.SessionOrExecution)]
    internal sealed class SoundCueCommand : NonAwaitableCommand
    {
        /// <summary>
        /// The flag names after the clause count list the flags this statement accepts.
        /// </summary>
        internal SoundCueCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 1, CategoryFlag, LimitFlag, LoopedFlag, PanFlag, PitchFlag, PopModeFlag, SoundsFlag, VolumeFlag)
        {
            CheckName(0);
            Parser.ParseNamesFlag(this, SoundsFlag, args.Clauses[0]);
            Parser.ParseEnumFlag<TinyEngine.SoundCategory>(this, CategoryFlag, TinyEngine.SoundCategory.FX);
            Parser.ParseInt32Flag(this, LimitFlag, 1);
            Parser.ParseFloatFlag(this, PanFlag);
            Parser.ParseFloatFlag(this, PitchFlag);
            Parser.ParseEnumFlag<TinyEngine.SoundCuePopMode>(this, PopModeFlag, TinyEngine.SoundCuePopMode.Cyclic);
            Parser.ParseFloatFlag(this, VolumeFlag, 1f);
        }

        protected override void OnExecute()
        {
            string[] sounds = Parser.ParseNamesFlag(this, SoundsFlag, Args.Clauses[0]);
            TinyEngine.SoundCategory category = Parser.ParseEnumFlag<TinyEngine.SoundCategory>(this, CategoryFlag, TinyEngine.SoundCategory.FX);
            int limit = Parser.ParseInt32Flag(this, LimitFlag, 1);
            // Looping takes no value; writing the flag at all turns it on.
            bool looped = HasFlag(LoopedFlag);
            float pan = Parser.ParseFloatFlag(this, PanFlag);
            float pitch = Parser.ParseFloatFlag(this, PitchFlag);
            TinyEngine.SoundCuePopMode popMode = Parser.ParseEnumFlag<TinyEngine.SoundCuePopMode>(this, PopModeFlag, TinyEngine.SoundCuePopMode.Cyclic);
            float volume = Parser.ParseFloatFlag(this, VolumeFlag, 1f);
            
            var library = GetTargetContentLibrary(this);
            // Without a target library there is nowhere to load the cue, so execution ends
            // quietly.
            if (library == null)
                return;

            // A cue that already exists under this name is kept, so repeating the definition does
            // not reload or change it.
            if (library.GetSoundCue(Args.Clauses[0]) == null)
                library.LoadSoundCue(Args.Clauses[0], category, limit, sounds, looped, volume, pan, pitch, popMode);
        }
    }
}
