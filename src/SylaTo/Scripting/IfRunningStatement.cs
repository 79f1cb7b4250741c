/*
 * Tests whether a named routine is currently being executed by the session's script machine,
 * compared with a boolean literal.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("if-running", CodingContext.Any)]
    internal sealed class IfRunningStatement : SelectionStatement
    {
        internal IfRunningStatement(Script script, string source, StatementArgs args)
            : base(script, StatementType.If, source, args, 3)
        {
            CheckRoutine(0);
            CheckKeyword(1, "==", "!=");
            Parser.ParseBoolean(this, 2);
        }

        public sealed override bool Evaluate()
        {
            Script s = CheckRoutine(0);
            bool other = Parser.ParseBoolean(this, 2);

            bool value = GameSession.Current.ScriptMachine.IsExecuting(s);
            if (Args.Clauses[1] == "==")
            {                
                // For example, "== false" is true when the routine is not running, and "!= true"
                // gives the same result.
                return value == other;
            }
            else
            {
                return value != other;
            }
        }
    }
}
