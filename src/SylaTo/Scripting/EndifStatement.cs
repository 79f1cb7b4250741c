namespace SylaTo.Scripting
{
    /// <summary>
    /// Closes the block of the matching "if"; takes no clauses.
    /// </summary>
    [TinyStatement("endif")]
    internal sealed class EndifStatement : Statement
    {
        internal EndifStatement(Script script, string source, StatementArgs args)
            : base(script, StatementType.Endif, source, args, 0)
        {
        }
    }
}
