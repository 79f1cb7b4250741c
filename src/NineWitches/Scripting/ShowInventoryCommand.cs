/*
 * Opens the inventory on the session's HUD; the statement takes no clauses and doesn't make the
 * script wait.
 */
using NineWitches.UI;
using SylaTo.Scripting;
using SylaTo;
using TinyEngine;

namespace NineWitches.Scripting
{
    [TinyStatement( "show-inventory", CodingContext.Any )]
    internal sealed class ShowInventoryCommand : NonAwaitableCommand
    {
        internal ShowInventoryCommand( Script script, string source, StatementArgs args ) : base( script, source, args, 0 ) { }

        protected override void OnExecute()
        {
            NWGame.Session.HUD.ShowInventory();
        }
    }
}
