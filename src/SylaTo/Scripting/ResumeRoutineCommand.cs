/*
 * Script statement "resume-routine <routine>", limited to CodingContext.Execution, that resolves
 * the routine named in the first clause and passes it to ResumeScript on the session's script
 * machine.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("resume-routine", CodingContext.Execution)]
    sealed class ResumeRoutineCommand : NonAwaitableCommand
    {
        internal ResumeRoutineCommand(Script script, string source, StatementArgs args) : base(script, source, args, 1)
        {
            CheckRoutine(0);
        }

        protected override void OnExecute()
        {
            GameSession.Current.ScriptMachine.ResumeScript(CheckRoutine(0));
        }
    }
}
