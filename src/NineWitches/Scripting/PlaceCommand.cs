/*
 * Puts a creature into a room at a position, facing right unless flipped, with optional agility,
 * custom enemy and keep-target settings.
 */
using Microsoft.Xna.Framework;
using NineWitches.Characters;
using SylaTo;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement( "place-creature", CodingContext.Any )]
    internal sealed class PlaceCommand:NonAwaitableCommand
    {
        private const string AgilityFlag = "#agility";
        private const string EnemyFlag = "#enemy";
        private const string KeepTargetFlag = "#keep-target";

        /// <summary>
        /// Form: creature, into, room, at, position, followed by any of the agility, enemy, flip
        /// and keep-target flags.
        /// </summary>
        internal PlaceCommand( Script script,string source,StatementArgs args )
            :base( script,source,args,5,AgilityFlag,EnemyFlag,FlipFlag,KeepTargetFlag )
        {
            CheckEntity<Creature>( 0 );
            CheckKeyword( 1,"into" );
            CheckEntity<Room>( 2 );
            CheckKeyword( 3,"at" );
            // Vector2.Zero is only the fallback for the build-time check; at run time the fallback
            // is the creature's current position.
            Parser.ParsePosition( this,4,Vector2.Zero );
            Parser.ParseEnumFlag<CreatureAgility>( this,AgilityFlag );
            Parser.ParseEntityFlag<DamageableThing>( this,EnemyFlag );
        }

        protected override void OnExecute()
        {
            var creature = CheckEntity<Creature>( 0 );
            if (creature == null) return;
            creature.StopMoving();
            var room = CheckEntity<Room>( 2 );
            creature.Position = Parser.ParsePosition( this,4,creature.Position );
            room.Inventory.Add( creature );
            // Facing is reset to right first, so the flip flag's result does not depend on the
            // earlier facing.
            creature.FaceRight();

            if (HasFlag( FlipFlag )) creature.FlipHorizontally();
            if (HasFlag( AgilityFlag )) creature.Agility = Parser.ParseEnumFlag<CreatureAgility>( this,AgilityFlag );
            if (HasFlag( EnemyFlag )) creature.CustomEnemy = Parser.ParseEntityFlag<DamageableThing>( this,EnemyFlag );

            // Set on every run, so leaving out the flag clears it, whereas agility and enemy stay
            // unchanged without their flags.
            creature.KeepTarget = HasFlag( KeepTargetFlag );
        }
    }
}
