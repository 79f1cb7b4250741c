/*
 * Moves every inventory item from one thing to another. The source and target are given as "source
 * to target".
 */
namespace SylaTo.Scripting
{
    [TinyStatement("move-inventory", CodingContext.Any)]
    internal sealed class MoveInventoryCommand : NonAwaitableCommand
    {
        internal MoveInventoryCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 3)
        {
            CheckEntity<Thing>(0);
            CheckKeyword(1, "to");
            CheckEntity<Thing>(2);
        }

        protected override void OnExecute()
        {
            Thing source = CheckEntity<Thing>(0);
            Thing target = CheckEntity<Thing>(2);
            if (source != null && target != null)
            {
                // The loop keeps taking the first item, so it ends only when adding an item to the
                // target's inventory removes it from the source's. The source != target check
                // stops a thing from moving its inventory into itself.
                while (source != target && source.Inventory.Count > 0)
                {
                    target.Inventory.Add(source.Inventory[0]);
                }
            }
        }
    }
}
