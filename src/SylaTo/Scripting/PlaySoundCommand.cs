/*
 * Script statement "play-sound <name>" that plays a sound cue, either one returned by GetSoundCue
 * or, when that is null, one loaded from the current room's content library using the category,
 * loop, volume, pan and pitch values. It pops an instance from the cue, applies the flags that
 * were given, optionally fades it, and plays it either directly or through a randomly chosen thing
 * named by the thing flag. When the statement is awaited the instance stays in a field so
 * IsAwaiting is true while it plays; otherwise the field is cleared right after starting.
 */
using Microsoft.Xna.Framework.Audio;
using TinyEngine;

namespace SylaTo.Scripting
{
    [TinyStatement("play-sound", CodingContext.Execution)]
    sealed class PlaySoundCommand : AwaitableCommand
    {
        /// <summary>
        /// Instance being awaited; null when not awaited, when no instance could be popped, or once
        /// execution has completed.
        /// </summary>
        SoundCueInstance instance;

        internal PlaySoundCommand(Script script, string source, StatementArgs args) : base(script, source, args, 1,
            Statement.CategoryFlag, Statement.FadeFlag, Statement.FadeModeFlag, Statement.RoomSoundCueFlag,
            Statement.LoopedFlag, Statement.PanFlag, Statement.PitchFlag, Statement.ThingFlag, Statement.VolumeFlag)
        {
            CheckName(0);
            Parser.ParseEnumFlag<SoundCategory>(this, Statement.CategoryFlag);
            Parser.ParseInt32Flag(this, Statement.FadeFlag);
            Parser.ParseEnumFlag<FadeMode>(this, Statement.FadeModeFlag);
            Parser.ParseFloatFlag(this, Statement.PanFlag);
            Parser.ParseFloatFlag(this, Statement.PitchFlag);
            Parser.ParseFloatFlag(this, Statement.VolumeFlag);
            StatementFlag threadNameFlag = args.Flags.GetFlag(Statement.ThingFlag);
            if (threadNameFlag != null)
                CheckEntities<Thing>(threadNameFlag.Value);
        }

        protected override void OnExecute()
        {
            string name = Args.Clauses[0];
            var soundCue = GetSoundCue(name);
            bool isLooped = HasFlag(Statement.LoopedFlag);
            float pan = Parser.ParseFloatFlag(this, Statement.PanFlag, 0.0f);
            float pitch = Parser.ParseFloatFlag(this, Statement.PitchFlag, 0.0f);
            float volume = Parser.ParseFloatFlag(this, Statement.VolumeFlag, 1.0f);
            if (soundCue == null) // No custom sound? Load and play it!
            {
                SoundCategory category = Parser.ParseEnumFlag(this, Statement.CategoryFlag, SoundCategory.FX);
                soundCue = GameSession.Current.Room.ContentLibrary.LoadSoundCue(name, category, 1, null, isLooped,
                    volume, pan, pitch, SoundCuePopMode.Cyclic);
            }
            instance = soundCue.PopInstance();
            if (instance == null) // Couldn't get one of less important sounds
                return;
            // Each setting is applied to the instance only when its flag is present, so a cue from
            // GetSoundCue keeps its own settings for any flags left out.
            if (HasFlag(Statement.LoopedFlag))
                instance.IsLooped = isLooped;
            if (HasFlag(Statement.PanFlag))
                instance.Pan = pan;
            if (HasFlag(Statement.PitchFlag))
                instance.Pitch = pitch;
            if (HasFlag(Statement.VolumeFlag))
                instance.Volume = volume;
            if (HasFlag(Statement.FadeFlag))
            {
                int fadeMs = Parser.ParseInt32Flag(this, Statement.FadeFlag);
                // The fade mode defaults to In, so a fade flag on its own fades the sound in over
                // the given milliseconds.
                if (Parser.ParseEnumFlag(this, Statement.FadeModeFlag, FadeMode.In) == FadeMode.In)
                    instance.FadeIn(fadeMs);
                else
                    instance.FadeOut(fadeMs);
            }
            StatementFlag threadNameFlag = Args.Flags[Statement.ThingFlag];
            if (threadNameFlag != null) // Play a positional sound from a thing
            {
                Thing[] things = CheckEntities<Thing>(threadNameFlag.Value);
                // Picks an index from GameHelper.RandomNext with bounds 0 and things.Length - 1;
                // for three things the call is RandomNext(0, 2).
                int index = GameHelper.RandomNext(0, things.Length - 1);
                things[index]?.PlaySound(instance);
            }
            else // Just play the sound
                instance.Play();
            if (!Args.Await)
                instance = null;
        }

        protected override void OnExecutionCompleted()
        {
            base.OnExecutionCompleted();
            // With the field null, IsAwaiting returns false even if the sound is still playing.
            instance = null;
        }

        public override bool IsAwaiting
        {
            get { return (instance != null) && (instance.State == SoundState.Playing); }
        }
    }
}
