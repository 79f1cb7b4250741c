namespace SylaTo.Scripting
{
    /// <summary>
    /// Starts the branch run when the condition of the matching "if" is false; takes no clauses.
    /// </summary>
    [TinyStatement("else")]
    internal sealed class ElseStatement : Statement
    {
        internal ElseStatement(Script script, string source, StatementArgs args)
            : base(script, StatementType.Else, source, args, 0)
        {
        }
    }
}
