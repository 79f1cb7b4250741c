/*
 * Tests whether the parent of the first entity is, or is not, the second entity.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("if-parent", CodingContext.Any)]
    internal sealed class IfParentStatement : SelectionStatement
    {
        internal IfParentStatement(Script script, string source, StatementArgs args)
            : base(script, StatementType.If, source, args, 3)
        {
            CheckEntity<Entity>(0);
            CheckKeyword(1, "==", "!=");
            CheckEntity<Entity>(2);
        }

        public sealed override bool Evaluate()
        {
            Entity e = CheckEntity<Entity>(0);
            Entity other = CheckEntity<Entity>(2);

            // A missing first entity makes the test false for both operators, so "!=" does not
            // succeed on a null entity.
            if (e == null)
            {
                return false;
            }

            if (Args.Clauses[1] == "==")
            {
                // If the second clause resolves to null, "==" is true for an entity with no
                // parent.
                return e.Parent == other;
            }
            else
            {
                return e.Parent != other;
            }
        }
    }
}
