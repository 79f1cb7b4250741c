/*
 * Handles "tag T = true|false", a session-context declaration. The tag is declared while the
 * statement is built, and no execution step is overridden here.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("tag", CodingContext.Session)]
    internal sealed class TagCommand : NonAwaitableCommand
    {
        internal TagCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 3)
        {
            CheckName(args.Clauses[0]);
            CheckKeyword(1, "=");
            GameSession.Current.TinyScript.DeclareTag(args.Clauses[0], Parser.ParseBoolean(this, 2));
        }
    }
}
