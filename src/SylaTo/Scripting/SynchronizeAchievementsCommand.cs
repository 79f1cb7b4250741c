/*
 * Handles "synchronize-achievements", an execution-context command with no clauses. It delegates
 * entirely to the game session's SynchronizeAchievements.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("synchronize-achievements", CodingContext.Execution)]
    internal sealed class SynchronizeAchievementsCommand : NonAwaitableCommand
    {
        internal SynchronizeAchievementsCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 0)
        {
        }

        protected override void OnExecute()
        {
            GameSession.Current.SynchronizeAchievements();
        }
    }
}
