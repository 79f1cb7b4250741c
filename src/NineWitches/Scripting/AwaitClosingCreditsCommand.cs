/*
 * Script statement "await-closing-credits" that holds the script while the current room is the
 * closing-credits location and that location reports its credits are still showing.
 */
using System;
using TinyEngine;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement("await-closing-credits", CodingContext.Execution), ForceAwait]
    internal sealed class AwaitClosingCreditsCommand : AwaitableCommand
    {
        internal AwaitClosingCreditsCommand(Script script, string source, StatementArgs args)
            : base(script, source, args)
        { }

        /// <summary>
        /// In any other room the type pattern fails, so the wait ends at once.
        /// </summary>
        public override bool IsAwaiting => NWGame.Session.Room is Locations.ClosingCreditsLocation credits && credits.IsShowingCredits;
    }
}
