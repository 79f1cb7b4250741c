/*
 * Shows a HUD pickup message for an inventory object, with its text taken from the second clause.
 */
using Microsoft.Xna.Framework;
using NineWitches.Characters;
using NineWitches.Items;
using NineWitches.UI;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
    [TinyStatement( "show-pickup-message", CodingContext.Execution )]
    internal sealed class ShowPickupMessageCommand : LocalizableCommand
    {
        /// <summary>
        /// Accepts the index and localization-id flags; the object clause is checked when the
        /// statement is built.
        /// </summary>
        internal ShowPickupMessageCommand( Script script, string source, StatementArgs args )
            : base( script, source, args, 2, IndexFlag, LocalizationIdFlag ) => CheckEntity<InventoryObject>( 0 );

        protected override void OnExecute()
        {
            var item = CheckEntity<InventoryObject>( 0 );
            if (item != null)
            {
                // The localizable base reads the text at TextClauseIndex, and ParsePropertyValues
                // then processes it before it is shown.
                var text = GetDisplayText();
                text = Parser.ParsePropertyValues( text );
                NWGame.Session.HUD.ShowPickupMessage( item, text );
            }
        }

        protected override int TextClauseIndex => 1;
    }
}
