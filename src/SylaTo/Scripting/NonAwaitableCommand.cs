/*
 * Base for commands that never make a script wait. It tags them as non-awaitable statements, and
 * the constructor rejects any use of the await keyword with a parse error naming the command.
 */
using System;

namespace SylaTo.Scripting
{
    /// <summary>
    /// An abstract class to represent commands that are always non-awaitable.
    /// </summary>
    public abstract class NonAwaitableCommand : Command
    {
        protected NonAwaitableCommand(Script script, string source, StatementArgs args, int clauseCount = 0, params string[] supportedFlags)
            : base(script, StatementType.NonAwaitableCommmand, source, args, clauseCount, supportedFlags)
        {
            // This check runs when the statement is built, so an awaited use is reported before
            // the script runs.
            if (args.Await)
            {
                ScriptExceptionBuilder.ThrowParseError(this, "The command " + Name + " does not support await.");
            }
        }
    }
}
