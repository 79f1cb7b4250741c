/*
 * Script statement "restart-session" with no clauses and an optional code flag; the flag is parsed
 * once when built and again when run, and the integer is passed to the current session's Restart.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("restart-session")]
    sealed class RestartSessionCommand : NonAwaitableCommand
    {
        internal RestartSessionCommand(Script script, string source, StatementArgs args) : base(script, source, args,
            0, Statement.CodeFlag)
        {
            Parser.ParseInt32Flag(this, Statement.CodeFlag);
        }

        protected override void OnExecute()
        {
            int code = Parser.ParseInt32Flag(this, Statement.CodeFlag);
            GameSession.Current.Restart(code);
        }
    }
}
