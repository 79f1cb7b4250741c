/*
 * Implements a script statement that advances a session goal by one step. When that leaves a
 * top-level goal completed, it raises the journal-updated notification unless the silent flag is
 * given.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the check-goal Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("check-goal", SylaTo.Scripting.CodingContext.Any)]
    internal sealed class CheckGoalCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        internal CheckGoalCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 1, SylaTo.Scripting.Statement.SilentFlag) => Parser.ParseEnum<GoalId>(this, 0);
        #endregion Lifecycle

        #region Protected methods

        protected override void OnExecute()
        {
            GoalId id = Parser.ParseEnum<GoalId>(this, 0);
            Goal goal = NWGame.Session.GetGoal(id);
            // An id with no registered goal is ignored.
            if (goal == null) return;
            goal.Step();
            // IsCompleted is read after Step, so the step that finishes the goal can notify.
            // Subgoals never set the notification.
            if (goal.IsCompleted && !goal.IsSubGoal)
            {
                if (!HasFlag(SylaTo.Scripting.Statement.SilentFlag)) NWGame.Session.PendingJournalUpdatedNotification = true;
            }
        }
        #endregion Protected methods
    }
}
