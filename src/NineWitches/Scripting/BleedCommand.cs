/*
 * Makes a damageable entity bleed with a script-given particle count, stain radius and stain
 * count, at an optional position.
 */
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
    [TinyStatement( "bleed", CodingContext.Execution )]
    internal sealed class BleedCommand : NonAwaitableCommand
    {
        /// <summary>
        /// Form: target, then the keywords particles, stain-radius and stain-count, each followed
        /// by an integer; all seven clauses are checked when the statement is built.
        /// </summary>
        public BleedCommand( Script script, string source, StatementArgs args ) : base( script, source, args, 7, PositionFlag )
        {
            CheckEntity<DamageableThing>(0);
            CheckKeyword( 1,"particles" );
            Parser.ParseInt32(this,2);
            CheckKeyword( 3,"stain-radius" );
            Parser.ParseInt32(this,4);
            CheckKeyword( 5,"stain-count" );
            Parser.ParseInt32(this,6);
            Parser.ParseVector2Flag( this, PositionFlag );
        }

        protected override void OnExecute()
        {
            var target = CheckEntity<DamageableThing>(0);
            if (target == null) return;
            var particles = Parser.ParseInt32(this,2);
            var stainRadius = Parser.ParseInt32(this,4);
            var stainCount = Parser.ParseInt32(this, 6);
            // Without the position flag, bleeding starts at the target's own position.
            var position = Parser.ParseVector2Flag(this,PositionFlag,target.Position);
            target.Bleed(particles, position, stainRadius,stainCount);
        }
    }
}
