namespace SylaTo.Scripting
{
    /// <summary>
    /// Able to modify the control flow of the script.
    /// </summary>
    public abstract class JumpStatement : Statement
    {
        /// <summary>
        /// This is the base for statements that alter control flow. It only forwards the clause
        /// count.
        /// </summary>
        protected JumpStatement(Script script, StatementType statementType, string source, StatementArgs args, int clauseCount)
            : base(script, statementType, source, args, clauseCount)
        {
        }
    }
}
