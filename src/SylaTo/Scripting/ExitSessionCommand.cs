/*
 * Script statement "exit-session" with no clauses and an optional code flag; the flag is parsed
 * once when the statement is built and again when it runs, and the integer is passed to the
 * current session's Exit.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("exit-session")]
    sealed class ExitSessionCommand : NonAwaitableCommand
    {
        internal ExitSessionCommand(Script script, string source, StatementArgs args) : base(script, source, args, 0,
            Statement.CodeFlag)
        {
            Parser.ParseInt32Flag(this, Statement.CodeFlag);
        }

        protected override void OnExecute()
        {
            int code = Parser.ParseInt32Flag(this, Statement.CodeFlag);
            GameSession.Current.Exit(code);
        }
    }
}
