/*
 * Shows the HUD pillarbox without making the script wait; Show receives true only when the
 * immediate flag is present.
 */
using SylaTo.Scripting;
using SylaTo;
using TinyEngine;

namespace NineWitches.Scripting
{
    [TinyStatement( "show-pillarbox", CodingContext.Any )]
    internal sealed class ShowPillarboxCommand : NonAwaitableCommand
    {
        internal ShowPillarboxCommand( Script script, string source, StatementArgs args ) : base( script, source, args,0,ImmediateFlag ) { }

        protected override void OnExecute()
        {
            NWGame.Session.HUD.Pillarbox.Show( HasFlag( ImmediateFlag ) );
        }
    }
}
