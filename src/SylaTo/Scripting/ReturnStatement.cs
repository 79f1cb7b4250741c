/*
 * Script statement "return" with no clauses, a JumpStatement of type StatementType.Return that
 * adds nothing of its own.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("return")]
    sealed class ReturnStatement : JumpStatement
    {
        internal ReturnStatement(Script script, string source, StatementArgs args) : base(script,
            StatementType.Return, source, args, 0)
        { }
    }
}
