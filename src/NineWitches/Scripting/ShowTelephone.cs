/*
 * Script statement that opens the telephone screen for a telephone entity and holds the script
 * while that screen is the current scene. The view-mode flag makes the last argument false;
 * without it the argument is true.
 */
#nullable disable

using System.Linq;
using SylaTo.Scripting;
using NineWitches.Props;
using TinyEngine;
using NineWitches.UI;

namespace NineWitches.Scripting;

[TinyStatement("show-telephone", CodingContext.Any)]
[ForceAwait]
internal sealed class ShowTelephone : AwaitableCommand
{
    private const string ViewModeFlag = "#view-mode";

    internal ShowTelephone(Script script, string source, StatementArgs args)
        : base(script, source, args, 1, ViewModeFlag)
    {
        CheckEntity<Telephone>(0);
    }

    protected override void OnExecute()
    {
        NWGame.Session.HUD.ShowTelephone(CheckEntity<Telephone>(0), !HasFlag(ViewModeFlag));
    }

    public override bool IsAwaiting => TinyGame.Instance.CurrentScene is UITelephone;
}
