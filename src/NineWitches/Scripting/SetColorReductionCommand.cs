/*
 * Sets the screen's color reduction from a list of four floats in R, G, B, A order.
 */
using SylaTo.Scripting;
using SylaTo;
using TinyEngine;

namespace NineWitches.Scripting
{
    [TinyStatement( "set-color-reduction", CodingContext.Any )]
    internal sealed class SetColorReductionCommand : NonAwaitableCommand
    {

        internal SetColorReductionCommand( Script script, string source, StatementArgs args ) : base( script, source, args, 1 )
        {
            var values = Parser.ParseFloatArray(this,0);
            // Any count other than four fails when the statement is built, for example three
            // values, so OnExecute can index 0 to 3 without checks.
            if (values.Length != 4) ScriptExceptionBuilder.ThrowParseError( this, "R,G,B,A expected." );
        }

        protected override void OnExecute()
        {
            var values = Parser.ParseFloatArray(this,0);
            NWGame.Session.Environment.ScreenEffects.ColorReduction.R = values[0];
            NWGame.Session.Environment.ScreenEffects.ColorReduction.G = values[1];
            NWGame.Session.Environment.ScreenEffects.ColorReduction.B = values[2];
            NWGame.Session.Environment.ScreenEffects.ColorReduction.A = values[3];
        }
    }
}
