/*
 * Handles "start-routine R", an awaitable command. If R is not already running, the command either
 * hands R to the session to await, or starts it on the script machine. It hands R over only when
 * "await" was written and the session is awaiting this script. The routine field stays set only in
 * the awaited case, and IsAwaiting reads that field.
 */
#pragma warning disable HAA0101 // Array allocation for params parameter

namespace SylaTo.Scripting
{
    [TinyStatement("start-routine", CodingContext.Execution)]
    internal sealed class StartRoutineCommand : AwaitableCommand
    {
        /// <summary>
        /// Non-null while this command waits on the routine; cleared once the routine is started
        /// without waiting.
        /// </summary>
        private Script routine;

        internal StartRoutineCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 1)
        {
            CheckRoutine(0);
        }

        protected override void OnExecute()
        {
            routine = CheckRoutine(0);
            // The field was assigned above, so IsAwaiting stays true until an already running
            // routine completes.
            if (GameSession.Current.ScriptMachine.IsExecuting(routine))
                return;

            // do not register await scripts to cancel them at a room exit, that would block this too
            if (!Args.Await)
                GameSession.Current.RegisterLocalRoutine(routine);

            // Awaiting needs both the "await" keyword and the session awaiting this script;
            // otherwise the routine is simply started.
            if (Args.Await && GameSession.Current.IsAwaitingScript(Script))
            {
                GameSession.Current.AwaitScript(routine);
            }
            else
            {
                GameSession.Current.ScriptMachine.StartScript(routine);
                // Clearing the field makes IsAwaiting false at once for a plain start.
                routine = null;
            }
        }

        public override bool IsAwaiting
        {
            get { return routine != null && !routine.IsCompleted; }
        }
    }
}
#pragma warning restore HAA0101 // Array allocation for params parameter
