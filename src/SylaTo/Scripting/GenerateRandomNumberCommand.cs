/*
 * Asks the game session for a random number between two integers written as "min to max".
 */
namespace SylaTo.Scripting
{
    [TinyStatement("generate-random-number", CodingContext.Execution)]
    internal sealed class GenerateRandomNumberCommand : NonAwaitableCommand
    {
        internal GenerateRandomNumberCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 3)
        {
            // Clauses are the first integer, the keyword "to", and the second integer. Both bounds
            // are parsed again at execution.
            Parser.ParseInt32(this, 0);
            CheckKeyword(1, "to");
            Parser.ParseInt32(this, 2);
        }

        protected override void OnExecute()
        {
            GameSession.Current.GenerateRandomNumber(Parser.ParseInt32(this, 0), Parser.ParseInt32(this, 2));
        }
    }
}
