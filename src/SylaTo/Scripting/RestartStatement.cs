/*
 * Script statement "restart" with no clauses, a JumpStatement of type StatementType.Restart that
 * adds nothing of its own.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("restart")]
    sealed class RestartStatement : JumpStatement
    {
        internal RestartStatement(Script script, string source, StatementArgs args) : base(script,
            StatementType.Restart, source, args, 0)
        { }
    }
}
