/*
 * Implements a script statement that registers a goal in the game session. The goal id is the
 * single clause, an optional steps flag gives its step count, and a subgoal flag marks it as a
 * subgoal. The constructor parses both values once and discards them, and OnExecute parses them
 * again and hands them to the session.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the add-goal Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("add-goal", SylaTo.Scripting.CodingContext.Any)]
    internal sealed class AddGoalCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Constants

        private const string SubGoalFlag = "#subgoal";

        #endregion Constants

        #region Lifecycle

        internal AddGoalCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 1, SubGoalFlag, SylaTo.Scripting.Statement.StepsFlag)
        {
            // The results here are discarded, so the clauses are checked when the statement is
            // built.
            Parser.ParseEnum<GoalId>(this, 0);
            Parser.ParseInt32Flag(this, SylaTo.Scripting.Statement.StepsFlag);
        }

        #endregion Lifecycle

        #region Protected methods

        protected override void OnExecute()
        {
            GoalId id = Parser.ParseEnum<GoalId>(this, 0);
            // When the steps flag is absent the goal gets 1 step.
            int steps = Parser.ParseInt32Flag(this, SylaTo.Scripting.Statement.StepsFlag, 1);
            NWGame.Session.AddGoal(id, steps, HasFlag(SubGoalFlag));
        }
        #endregion Protected methods
    }
}
