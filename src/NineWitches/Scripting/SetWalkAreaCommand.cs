/*
 * Switches a location to one of its walk areas by name.
 */
using SylaTo.Scripting;
using SylaTo;
using TinyEngine;

namespace NineWitches.Scripting
{
    [TinyStatement( "set-walk-area", CodingContext.Any )]
    internal sealed class SetWalkAreaCommand : NonAwaitableCommand
    {
        internal SetWalkAreaCommand( Script script, string source, StatementArgs args ) : base( script, source, args, 2 )
        {
            var location = CheckEntity<Location>( 0 );
            CheckName( 1 );
            // Unknown names fail when the statement is built; at run time a missing location is
            // skipped through ?.
            if (location.WalkAreas.Find( args.Clauses[1] ) == null) ScriptExceptionBuilder.ThrowParseError( this, "Walk area does not exist." );
        }

        protected override void OnExecute()
        {
            CheckEntity<Location>( 0 )?.SetWalkArea( Args.Clauses[1] );
        }
    }
}
