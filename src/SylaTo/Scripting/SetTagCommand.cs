/*
 * Handles "set-tag T to true|false", which assigns the value of a declared tag.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("set-tag", CodingContext.Any)]
    internal sealed class SetTagCommand : NonAwaitableCommand
    {
        internal SetTagCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 3)
        {
            CheckTag(args.Clauses[0]);
            CheckKeyword(1, "to");
            // The boolean is parsed here only to validate clause 2. The result is discarded and
            // parsed again at execution.
            Parser.ParseBoolean(this, 2);
        }

        protected override void OnExecute()
        {
            GameSession.Current.TinyScript.GetTag(Args.Clauses[0]).Value = Parser.ParseBoolean(this, 2);
        }
    }
}
