/*
 * Script statement that clears the professor's trance flag and keeps the script waiting for as
 * long as that flag reads true.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting;

[TinyStatement("awake-professor", CodingContext.Execution)]
[ForceAwait]
internal sealed class AwakeProfessorCommand : AwaitableCommand
{
    internal AwakeProfessorCommand(Script script, string source, StatementArgs args)
        : base(script, source, args)
    {
    }

    protected override void OnExecute()
    {
        NWGame.Session.Professor.IsInTrance = false;
    }

    public override bool IsAwaiting => NWGame.Session.Professor.IsInTrance;
}
