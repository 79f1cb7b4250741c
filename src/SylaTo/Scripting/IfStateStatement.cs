/*
 * Compares a thing's current state with a state name. The literal "null" stands for having no
 * state.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("if-state", CodingContext.Any)]
    internal sealed class IfStateStatement : SelectionStatement
    {
        internal IfStateStatement(Script script, string source, StatementArgs args)
            : base(script, StatementType.If, source, args, 3)
        {
            Thing entity = CheckEntity<Thing>(0);
            CheckKeyword(1, "==", "!=");

            // The state name must be declared on the thing when the statement is built. The "null"
            // literal is exempt from this check. The thing is resolved here without a null check.
            if (args.Clauses[2] != "null" && !entity.IsStateDeclared(args.Clauses[2]))
            {
                ScriptExceptionBuilder.ThrowUndeclaredStateError(this, args.Clauses[2]);
            }
        }

        public sealed override bool Evaluate()
        {
            Thing entity = CheckEntity<Thing>(0);
            if (entity == null)
            {
                // At execution a missing thing makes the test false for both operators.
                return false;
            }

            // "null" is turned into the empty string, so "== null" matches a thing whose State is
            // empty.
            string other = Args.Clauses[2] == "null" ? string.Empty : Args.Clauses[2];

            if (Args.Clauses[1] == "==")
            {
                return entity.State == other;
            }
            else
            {
                return entity.State != other;
            }
        }
    }
}
