/*
 * Checks a tag expression against the game session. It is allowed only in the execution context.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("if-tag", CodingContext.Execution)]
    internal sealed class IfTaggedStatement : SelectionStatement
    {
        internal IfTaggedStatement(Script script, string source, StatementArgs args)
            : base(script, StatementType.If, source, args, 1)
        {
            // The single clause is parsed into an array of tags, and GameSession.EvaluateTags
            // decides whether they hold.
            Parser.ParseTags(this, args.Clauses[0]);
        }

        public sealed override bool Evaluate()
        {
            string[] tags = Parser.ParseTags(this, Args.Clauses[0]);
            return GameSession.Current.EvaluateTags(tags);
        }
    }
}
