/*
 * Handles "stop-moving X", which checks thing X at construction. At execution it resolves X again
 * and calls StopMoving on it, or does nothing if X is not found.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("stop-moving", CodingContext.Any)]
    internal sealed class StopMovingCommand : NonAwaitableCommand
    {
        internal StopMovingCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 1)
        {
            CheckEntity<Thing>(0);
        }

        protected override void OnExecute()
        {
            var character = CheckEntity<Thing>(0);
            if (character == null)
                return;

            character.StopMoving();
        }
    }
}
