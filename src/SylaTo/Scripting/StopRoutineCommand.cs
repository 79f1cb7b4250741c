/*
 * Handles "stop-routine R". R is resolved once when the statement is built and stored, then handed
 * to the script machine's StopScript at execution. Unlike start-routine, it does not resolve R
 * again at run time.
 */
#pragma warning disable HAA0101 // Array allocation for params parameter

namespace SylaTo.Scripting
{
    [TinyStatement("stop-routine", CodingContext.Execution)]
    internal sealed class StopRoutineCommand : NonAwaitableCommand
    {
        private readonly Script routine;

        internal StopRoutineCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 1)
        {
            routine = CheckRoutine(0);
        }

        protected override void OnExecute()
        {
            GameSession.Current.ScriptMachine.StopScript(routine);
        }
    }
}
#pragma warning restore HAA0101 // Array allocation for params parameter
