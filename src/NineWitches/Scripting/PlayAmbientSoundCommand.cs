/*
 * Script statement that plays an ambient sound at the current location. It uses a cue found by
 * name or, when none is found, loads one from the room's content library. The playing instance is
 * kept only when the statement is awaited, so only then does IsAwaiting wait for playback to stop.
 */
#nullable disable

using SylaTo.Scripting;
using TinyEngine;
using Microsoft.Xna.Framework.Audio;

namespace NineWitches.Scripting;

[TinyStatement("play-ambient-sound", CodingContext.Execution)]
internal sealed class PlayAmbientSoundCommand : AwaitableCommand
{
    private SoundCueInstance instance;

    internal PlayAmbientSoundCommand(Script script, string source, StatementArgs args)
        : base(script, source, args, 1, Statement.RoomSoundCueFlag, Statement.LoopedFlag, Statement.VolumeFlag, Statement.CategoryFlag)
    {
        CheckName(0);
        Parser.ParseFloatFlag(this, Statement.VolumeFlag);
    }

    protected override void OnExecute()
    {
        if (NWGame.Session.Location == null)
        {
            return;
        }

        string name = Args.Clauses[0];
        var soundCue = GetSoundCue(name);
        bool looped = HasFlag(Statement.LoopedFlag);
        float volume = Parser.ParseFloatFlag(this, Statement.VolumeFlag, 1f);

        if (soundCue == null)
        {
            // The category defaults to FX and the volume to 1. Looped and volume are not passed on
            // when a cue is found by name.
            var category = Parser.ParseEnumFlag<SoundCategory>(this, Statement.CategoryFlag, SoundCategory.FX);
            soundCue = NWGame.Session.Room.ContentLibrary.LoadSoundCue(name, category, 1, null, looped, volume);
        }

        if (soundCue != null)
        {
            instance = NWGame.Session?.Location?.PlayAmbientSound(soundCue);
        }

        // Dropping the instance makes IsAwaiting false at once for calls that are not awaited.
        if (!Args.Await)
        {
            instance = null;
        }
    }

    protected override void OnExecutionCompleted()
    {
        base.OnExecutionCompleted();
        instance = null;
    }

    public override bool IsAwaiting => instance != null && instance.State == SoundState.Playing;
}
