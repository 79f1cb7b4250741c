/*
 * Script statement "reload-thing", limited to CodingContext.Execution, that resolves the first
 * clause to an array of things and calls Reload on each, skipping null entries.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("reload-thing", CodingContext.Execution)]
    sealed class ReloadThingCommand : NonAwaitableCommand
    {
        internal ReloadThingCommand(Script script, string source, StatementArgs args) : base(script, source, args, 1)
        {
            CheckEntities<Thing>(Args.Clauses[0]);
        }

        protected override void OnExecute()
        {
            foreach (Thing thing in CheckEntities<Thing>(Args.Clauses[0]))
                thing?.Reload();
        }
    }
}
