/*
 * Script statement that switches a named trigger area of a location to a switch state. The
 * constructor fails the build when the area cannot be found. At run time a missing location or
 * area is skipped silently.
 */
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting;

[TinyStatement("set-trigger-area-state")]
internal sealed class SetTriggerAreaStateCommand : NonAwaitableCommand
{
    internal SetTriggerAreaStateCommand(Script script, string source, StatementArgs args)
        : base(script, source, args, 3)
    {
        var location = CheckEntity<Location>(0);

        CheckName(1);

        if (location.TriggerAreas.Find(args.Clauses[1]) == null)
        {
            ScriptExceptionBuilder.ThrowParseError(this, "Trigger area not found.");
        }

        Parser.ParseEnum<SwitchState>(this, 2);
    }

    protected override void OnExecute()
    {
        var location = CheckEntity<Location>(0);

        TriggerArea triggerArea = location?.TriggerAreas.Find(Args.Clauses[1]);

        if (triggerArea != null)
        {
            triggerArea.State = Parser.ParseEnum<SwitchState>(this, 2);
        }
    }
}
