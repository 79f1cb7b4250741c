/*
 * Script statement that shows the tutorial popup for the given step and holds the script while the
 * current scene is that popup.
 */
#nullable disable

using System;
using SylaTo.Scripting;
using NineWitches.UI;
using TinyEngine;

namespace NineWitches.Scripting;

[TinyStatement("await-tutorial-popup", CodingContext.Execution)]
[ForceAwait]
internal sealed class AwaitTutorialPopupCommand : AwaitableCommand
{
    internal AwaitTutorialPopupCommand(Script script, string source, StatementArgs args)
        : base(script, source, args, 1)
    {
        // Checks the step name at build time; it is parsed again when run.
        Parser.ParseEnum<TutorialStep>(this, 0);
    }

    protected override void OnExecute()
    {
        NWGame.Session.HUD.ShowTutorialPopup(Parser.ParseEnum<TutorialStep>(this, 0));
    }

    public override bool IsAwaiting => TinyGame.Instance.CurrentScene is UITutorialPopup;
}
