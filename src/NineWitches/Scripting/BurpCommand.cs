/*
 * Script statement that plays a long burp sound on a character in the room and starts the burp
 * animation. It holds the script while that sound plays. Completion stops the character's movement
 * and drops the sound.
 */
#nullable disable

using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting;

[TinyStatement("burp", CodingContext.Execution)]
internal sealed class BurpCommand : AwaitableCommand
{
    private SoundCueInstance sound;

    public BurpCommand(Script script, string source, StatementArgs args)
        : base(script, source, args, 1)
    {
        CheckEntity<Character>(0);
    }

    protected override void OnExecutionCompleted()
    {
        base.OnExecutionCompleted();
        CheckEntity<Character>(0)?.StopMoving();
        sound = null;
    }

    protected override void OnExecute()
    {
        Character character = CheckEntity<Character>(0);

        if (character == null || !character.IsInRoom)
        {
            return;
        }

        sound = character.PlaySoundCue(SoundCueName.BurpLong);

        // The animation and Burp only run when the sound started, and Burp uses its duration; with
        // no sound the command does not wait.
        if (sound != null)
        {
            character.PlayAnimation(AnimationNames.Burp);
            character.Burp(sound.Duration);
        }
    }

    public override bool IsAwaiting => sound != null && sound.IsPlaying;
}
