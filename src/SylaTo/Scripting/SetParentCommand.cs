/*
 * Handles "set-parent X to Y", which adds thing X to the inventory of entity Y. Both names are
 * checked when the statement is built and resolved again at execution.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("set-parent", CodingContext.Any)]
    internal sealed class SetParentCommand : NonAwaitableCommand
    {
        internal SetParentCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 3)
        {
            CheckEntity<Thing>(0);
            CheckKeyword(1, "to");
            CheckEntity<Entity>(2);
        }

        protected override void OnExecute()
        {
            Thing thing = CheckEntity<Thing>(0);
            Entity container = CheckEntity<Entity>(2);

            // If either entity cannot be found at run time, the command does nothing rather than
            // failing.
            if (thing != null && container != null)
                container.Inventory.Add(thing);
        }
    }
}
