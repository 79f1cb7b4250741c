/*
 * Sets the switch state of a named terrain area in a location.
 */
using Microsoft.Xna.Framework;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
    [TinyStatement( "set-terrain-area-state", CodingContext.Any )]
    internal sealed class SetTerrainAreaStateCommand:NonAwaitableCommand
    {
        internal SetTerrainAreaStateCommand( Script script,string source,StatementArgs args ) : base( script,source,args,3 )
        {
            var location = CheckEntity<Location>( 0 );
            CheckName( 1 );
            // The area must exist when the statement is built; otherwise a parse error is raised.
            if (location.TerrainAreas.Find( args.Clauses[1] ) == null)
                ScriptExceptionBuilder.ThrowParseError( this,"Terrain area not found." );
            Parser.ParseEnum<SwitchState>( this,2 );
        }

        protected override void OnExecute()
        {
            // At run time a missing location or area is skipped silently instead.
            var terrainArea = CheckEntity<Location>( 0 )?.TerrainAreas.Find( Args.Clauses[1] );
            if (terrainArea != null) terrainArea.State = Parser.ParseEnum<SwitchState>( this,2 );
        }
    }
}
