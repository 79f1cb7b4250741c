/*
 * Script statement that switches a named collider in a location's walk area to a switch state. The
 * constructor fails the build when the collider does not exist. At run time a missing location,
 * walk area or collider is skipped silently.
 */
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting;

[TinyStatement("set-collider-state")]
internal sealed class SetColliderStateCommand : NonAwaitableCommand
{
    internal SetColliderStateCommand(Script script, string source, StatementArgs args)
        : base(script, source, args, 3)
    {
        var location = CheckEntity<Location>(0);

        CheckName(1);

        if (location.WalkArea?.GetCollider(args.Clauses[1]) == null)
        {
            ScriptExceptionBuilder.ThrowParseError(this, "Collider does not exist.");
        }

        Parser.ParseEnum<SwitchState>(this, 2);
    }

    protected override void OnExecute()
    {
        var location = CheckEntity<Location>(0);
        Collider collider = location?.WalkArea?.GetCollider(Args.Clauses[1]);

        if (collider != null)
        {
            collider.State = Parser.ParseEnum<SwitchState>(this, 2);
        }
    }
}
