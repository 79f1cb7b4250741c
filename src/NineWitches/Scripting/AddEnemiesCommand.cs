/*
 * Adds each damageable entity resolved from the first clause to the session's enemies.
 */
using SylaTo.Scripting;
using SylaTo;
using TinyEngine;

namespace NineWitches.Scripting
{
    [TinyStatement( "add-enemies", CodingContext.Any )]
    internal sealed class AddEnemiesCommand : NonAwaitableCommand
    {
        internal AddEnemiesCommand( Script script, string source, StatementArgs args ) : base( script, source, args, 1 )
        {
            // Checked here only so a bad clause is reported when the statement is built; OnExecute
            // resolves it again.
            CheckEntities<DamageableThing>( args.Clauses[0] );
        }

        protected override void OnExecute()
        {
            var enemies = CheckEntities<DamageableThing>( Args.Clauses[0] );
            for (int i = 0; i < enemies.Length; i++)
                NWGame.Session.AddEnemy( enemies[i] );
        }
    }
}
