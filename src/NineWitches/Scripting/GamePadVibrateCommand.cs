/*
 * Script statement "gamepad-vibrate" that vibrates the game pad at the configured player index for
 * a duration given as its single argument, with optional left and right motor strengths.
 */
using Microsoft.Xna.Framework;
using TinyEngine;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement("gamepad-vibrate", CodingContext.Execution)]
    internal sealed class GamePadVibrateCommand : NonAwaitableCommand
    {
        public GamePadVibrateCommand(Script script, string source, StatementArgs args) 
            : base(script, source, args, 1, LeftFlag, RightFlag)
        {
            Parser.ParseInt32(this, 0);
            // Each motor flag is parsed and range-checked against 0 to 1 at build time; a value
            // outside that range raises a script error.
            if (!GameHelper.IsBetween(Parser.ParseFloatFlag(this, LeftFlag), 0f, 1f))
                ScriptExceptionBuilder.ThrowValueOutOfRangeError(this, 0f, 1f);
            if (!GameHelper.IsBetween(Parser.ParseFloatFlag(this, RightFlag), 0f, 1f))
                ScriptExceptionBuilder.ThrowValueOutOfRangeError(this, 0f, 1f);
        }

        protected override void OnExecute()
        {
            var index   = NWGame.PlayerIndex;
            var duration = Parser.ParseInt32(this, 0);
            // A motor whose flag is absent gets 0.
            var leftMotor = Parser.ParseFloatFlag(this, LeftFlag, 0);
            var rightMotor = Parser.ParseFloatFlag(this, RightFlag, 0);

            // The duration is passed on as the parsed integer, unchanged.
            InputEngine.Vibrate(index, duration, leftMotor, rightMotor);
        }
    }
}
