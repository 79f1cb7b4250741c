/*
 * Plays a water splash effect on a thing with a script-given color and body size.
 */
using SylaTo;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement( "show-water-splash", CodingContext.Execution )]
    internal sealed class ShowWaterSplashCommand : NonAwaitableCommand
    {
        /// <summary>
        /// Form: thing, color, a color value, size, a BodySize name; all five clauses are checked
        /// when the statement is built.
        /// </summary>
        public ShowWaterSplashCommand( Script script, string source, StatementArgs args ) : base( script, source, args, 5 )
        {
            CheckEntity<Thing25D>( 0 );
            CheckKeyword( 1, "color" );
            Parser.ParseColor( this,2 );
            CheckKeyword( 3, "size" );
            Parser.ParseEnum<BodySize>( this, 4 );
        }

        protected override void OnExecute()
        {
            var thing = CheckEntity<Thing25D>( 0 );
            if (thing == null) return;
            var color = Parser.ParseColor( this,2 );
            var size = Parser.ParseEnum<BodySize>( this,4 );
            // The effect receives the thing itself, not just its position, and is then attached to
            // it.
            var effect = new VisualEffects.WaterSplashEffect();
            effect.Start( thing, color, size );
            thing.AddVisualEffect( effect );
        }
    }
}
