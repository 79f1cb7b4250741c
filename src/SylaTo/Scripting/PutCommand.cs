/*
 * Script statement "put <thing> into <entity>" that inserts a thing into any entity's inventory at
 * an index, resets it to face right, and optionally flips it; nothing happens if either entity
 * resolves to null.
 */
using Microsoft.Xna.Framework;

namespace SylaTo.Scripting
{
    [TinyStatement("put")]
    sealed class PutCommand : NonAwaitableCommand
    {
        internal PutCommand(Script script, string source, StatementArgs args) : base(script, source, args, 3,
            Statement.FlipFlag, Statement.IndexFlag)
        {
            CheckEntity<Thing>(0);
            CheckKeyword(1, "into");
            CheckEntity<Entity>(2);
            Parser.ParseInt32Flag(this, Statement.IndexFlag);
        }

        protected override void OnExecute()
        {
            Thing thing = CheckEntity<Thing>(0);
            Entity entity = CheckEntity<Entity>(2);
            if ((thing == null) || (entity == null))
                return;
            int index = Parser.ParseInt32Flag(this, Statement.IndexFlag, entity.Inventory.Count);
            // The index defaults to the end of the inventory and is clamped to 0 .. Count; with 4
            // items an index of 9 becomes 4 and -2 becomes 0.
            index = MathHelper.Clamp(index, 0, entity.Inventory.Count);
            entity.Inventory.Insert(index, thing);
            thing.FaceRight();
            if (HasFlag(Statement.FlipFlag))
                thing.FlipHorizontally();
        }
    }
}
