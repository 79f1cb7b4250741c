/*
 * Script statement that shows the character's localized speech bubble line and, when allowed,
 * plays the matching one-shot animation. It holds the script while a speech bubble is the current
 * scene. The character is kept from OnExecute so that OnExecutionCompleted can end acting on it.
 */
#nullable disable

using System;
using System.Linq;
using SylaTo.Scripting;
using NineWitches.UI;

namespace NineWitches.Scripting;

[TinyStatement("heil", CodingContext.Execution)]
[ForceAwait]
internal sealed class HeilCommand : AwaitableCommand
{
    private Character character;

    internal HeilCommand(Script script, string source, StatementArgs args)
        : base(script, source, args, 1)
    {
        CheckEntity<Character>(0);
    }

    /// <summary>
    /// Acting needs an unequipped character that has the animation. The same test at completion
    /// decides whether to end acting, so it should match the test made at the start.
    /// </summary>
    private static bool AllowActing(Character character)
    {
        return !character.IsEquipped && character.Animations.Contains(AnimationNames.Heil);
    }

    protected override void OnExecute()
    {
        character = CheckEntity<Character>(0);

        // A missing character or one with no location shows nothing, yet the script still waits on
        // whatever scene is current.
        if (character?.Location == null)
        {
            return;
        }

        if (AllowActing(character))
        {
            character.BeginActing();
            character.PlayAnimation(AnimationNames.Heil, isLooped: false);
        }

        NWGame.Session.HUD.ShowSpeechBubble(character, "German.HeilHitler", SpeechBubbleKind.Speech);
    }

    protected override void OnExecutionCompleted()
    {
        if (character != null && AllowActing(character))
        {
            character.EndActing();
        }

        character = null;
    }

    public override bool IsAwaiting => NWGame.Instance.CurrentScene is UISpeechBubble;
}
