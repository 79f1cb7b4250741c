/*
 * Tests whether two entity clauses resolve to the same entity ("==") or to different ones ("!=").
 * This is usable in any context.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("if-entity", CodingContext.Any)]
    internal sealed class IfEntityStatement : SelectionStatement
    {
        internal IfEntityStatement(Script script, string source, StatementArgs args)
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
            if (Args.Clauses[1] == "==")
            {
                // This compares references. If both clauses resolve to null, "==" is true and "!="
                // is false.
                return e == other;
            }
            else
            {
                return e != other;
            }
        }
    }
}
