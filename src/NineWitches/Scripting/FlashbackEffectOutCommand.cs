/*
 * Starts the flashback effect's out transition with an integer argument and waits while the effect
 * runs.
 */
using Microsoft.Xna.Framework;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
    [TinyStatement( "flashback-effect-out", CodingContext.Execution )]
    internal sealed class FlashbackEffectOutCommand:AwaitableCommand
    {
        internal FlashbackEffectOutCommand( Script script,string source,StatementArgs args )
            : base( script,source,args,1 )
        {
            // Parsed here only so a non-integer clause is rejected when the statement is built.
            Parser.ParseInt32(this, 0);
        }

        protected override void OnExecute()
        {
            NWGame.Session.Environment.FlashbackEffect.Out( Parser.ParseInt32( this,0 ) );
        }

        public override bool IsAwaiting => NWGame.Session.Environment.FlashbackEffect.IsRunning;
    }
}
