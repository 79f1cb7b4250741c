/*
 * Handles "set-state X to S", which sets thing X's state to S; the literal "null" clears it.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("set-state", CodingContext.Any)]
    internal sealed class SetStateCommand : NonAwaitableCommand
    {
        internal SetStateCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 3)
        {
            Thing thing = CheckEntity<Thing>(0);
            CheckKeyword(1, "to");
            // The declared-state check runs only when the thing resolves at construction, and it
            // is skipped for "null".
            if (thing != null && args.Clauses[2] != "null")
            {
                if (!thing.IsStateDeclared(args.Clauses[2]))
                    ScriptExceptionBuilder.ThrowUndeclaredStateError(this, args.Clauses[2]);
            }
        }

        protected override void OnExecute()
        {
            var thing = CheckEntity<Thing>(0);
            // If the thing cannot be found at run time, the state is left unchanged.
            if (thing == null)
                return;

            thing.State = Args.Clauses[2] == "null" ? null : Args.Clauses[2];
        }
    }
}
