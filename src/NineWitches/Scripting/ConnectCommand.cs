/*
 * Used in thing declarations to link a connection to its next location, the position to arrive at
 * there, and an optional orientation.
 */
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
    [TinyStatement( "connect", CodingContext.ThingDeclaration )]
    internal sealed class ConnectCommand : NonAwaitableCommand
    {
        /// <summary>
        /// Form: connection, to, location, at, position; the orientation flag is optional, and
        /// every part is checked when the statement is built.
        /// </summary>
        internal ConnectCommand( Script script, string source, StatementArgs args ) : base( script, source, args, 5, OrientationFlag )
        {
            CheckEntity<Connection>( 0 );
            CheckKeyword( 1, "to" );
            CheckEntity<Location>( 2 );
            CheckKeyword( 3, "at" );
            Parser.ParseVector2( this, 4 );
            Parser.ParseEnumFlag<LocationOrientation>( this, OrientationFlag );
        }

        protected override void OnExecute()
        {
            var connection = CheckEntity<Connection>( 0 );
            if (connection == null) return;
            connection.NextLocation = CheckEntity<Location>( 2 );
            connection.NextLocationPosition = Parser.ParseVector2( this, 4 );
            // Without the flag, the orientation falls back to LocationOrientation.Default.
            connection.NextLocationOrientation = Parser.ParseEnumFlag( this, OrientationFlag, LocationOrientation.Default );
        }
    }
}
