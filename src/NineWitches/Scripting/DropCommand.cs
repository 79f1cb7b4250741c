/*
 * Puts an item into the current location beside the avatar, at the avatar's position plus an
 * optional offset.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;
using SylaTo;
using TinyEngine;

namespace NineWitches.Scripting
{
    [TinyStatement( "drop", CodingContext.Execution )]
    internal sealed class DropCommand : NonAwaitableCommand
    {
        /// <summary>
        /// The offset flag is parsed here so malformed values fail when the statement is built.
        /// </summary>
        internal DropCommand( Script script, string source, StatementArgs args ) : base( script, source, args, 1, OffsetFlag )
        {
            CheckEntity<InteractiveThing>( 0 );
            Parser.ParseVector2Flag( this, OffsetFlag );
        }

        protected override void OnExecute()
        {
            var item = CheckEntity<InteractiveThing>( 0 );
            // Nothing happens when the item can't be resolved or there is no avatar.
            if (item != null && NWGame.Session.Avatar != null)
            {
                var offset = Parser.ParseVector2Flag( this,OffsetFlag,Vector2.Zero );
                // The offset is mirrored when the avatar faces left. For example, (20,5) becomes
                // (-20,5), so only X flips.
                if (NWGame.Session.Avatar.IsFacingLeft) offset.X = -offset.X;
                item.Position = NWGame.Session.Avatar.Position+offset;
                // The item joins the current location's inventory at the computed position.
                NWGame.Session.Location.Inventory.Add( item );
            }
        }
    }
}
