/*
 * Statements that start and end a suggestion between characters: "begin-suggestion" passes two
 * character arguments to the session, and "end-suggestion" tells the session whether the
 * suggestion was lost through an optional flag.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement("end-suggestion", CodingContext.Any)]
    internal sealed class EndSuggestionCommand : NonAwaitableCommand
    {
        private const string LostFlag = "#lost";

        internal EndSuggestionCommand(Script script, string source, StatementArgs args) 
            : base(script, source, args, 0, LostFlag)
        {
            // Parsing in the constructor checks the flag's form once the statement is built;
            // OnExecute only asks whether it was given.
            Parser.ParseBooleanFlag(this, LostFlag);
        }

        protected override void OnExecute()
        {
            // The flag's presence, not a value, decides the argument: true when "#lost" appears.
            NWGame.Session.EndSuggestion(HasFlag(LostFlag));
        }
    }

    [TinyStatement("begin-suggestion", CodingContext.Any)]
    internal sealed class BeginSuggestionCommand : NonAwaitableCommand
    {
        internal BeginSuggestionCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 2)
        {
            // Both arguments must be characters; they reach BeginSuggestion in the same order.
            CheckEntity<Character>(0);
            CheckEntity<Character>(1);
        }

        protected override void OnExecute()
        {
            NWGame.Session.BeginSuggestion(CheckEntity<Character>(0), CheckEntity<Character>(1));
        }
    }
}
