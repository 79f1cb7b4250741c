/*
 * Shuffles the current block of the HUD option menu; with no option menu or no current block, it
 * does nothing.
 */
using SylaTo.Scripting;
using SylaTo;
using TinyEngine;

namespace NineWitches.Scripting
{
    [TinyStatement( "shuffle-option-block", CodingContext.Any )]
    internal sealed class ShuffleOptionBlockCommand : NonAwaitableCommand
    {
        internal ShuffleOptionBlockCommand( Script script, string source, StatementArgs args ) : base( script, source, args, 0 ) { }

        protected override void OnExecute() => NWGame.Session.HUD.OptionMenu?.CurrentBlock?.Shuffle();
    }
}
