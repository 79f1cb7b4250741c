/*
 * Sets screen brightness to a float given in the script.
 */
using SylaTo.Scripting;
using SylaTo;
using TinyEngine;

namespace NineWitches.Scripting
{
    [TinyStatement( "set-brightness", CodingContext.Any )]
    internal sealed class SetBrightnessCommand : NonAwaitableCommand
    {
        internal SetBrightnessCommand( Script script, string source, StatementArgs args ) : base( script, source, args, 1 )
        {
            Parser.ParseFloat( this, 0 );
        }

        protected override void OnExecute()
        {
            // Any brightness tween is stopped first so it does not replace the value set next.
            NWGame.Session.Environment.ScreenEffects.StopBrightnessTween();
            NWGame.Session.Environment.ScreenEffects.Brightness = Parser.ParseFloat(this,0);
        }
    }
}
