/*
 * Starts a new spell visual effect at a thing's position and attaches it to that thing; nothing
 * happens when the thing can't be resolved.
 */
using SylaTo;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement( "show-spell-effect", CodingContext.Execution )]
    internal sealed class ShowSpellEffectCommand : NonAwaitableCommand
    {
        public ShowSpellEffectCommand( Script script, string source, StatementArgs args ) : base( script, source, args, 1 ) =>
            CheckEntity<Thing25D>( 0 );

        protected override void OnExecute()
        {
            var thing = CheckEntity<Thing25D>( 0 );
            if (thing == null) return;
            // A fresh effect is created on each run.
            var effect = new VisualEffects.SpellEffect();
            effect.Start( thing.Position );
            thing.AddVisualEffect( effect );
        }
    }
}
