/*
 * Removes the damageable entity named in the first clause from the session's enemies; the
 * constructor checks the clause early.
 */
using SylaTo.Scripting;
using SylaTo;

namespace NineWitches.Scripting
{
    [TinyStatement( "remove-enemy", CodingContext.Any )]
    internal sealed class RemoveEnemyCommand : NonAwaitableCommand
    {
        internal RemoveEnemyCommand( Script script, string source, StatementArgs args ) : base( script, source, args, 1 ) => CheckEntity<DamageableThing>( 0 );

        protected override void OnExecute() { NWGame.Session.RemoveEnemy( CheckEntity<DamageableThing>( 0 ) ); }
    }
}
