/*
 * Script statement "gamepad-stop-vibration" that stops vibration on the game's configured player
 * index.
 */
using Microsoft.Xna.Framework;
using TinyEngine;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement("gamepad-stop-vibration", CodingContext.Execution)]
    internal sealed class GamePadStopVibrationCommand : NonAwaitableCommand
    {
        public GamePadStopVibrationCommand(Script script, string source, StatementArgs args) 
            : base(script, source, args)
        { }

        protected override void OnExecute() => InputEngine.StopVibration(NWGame.PlayerIndex);
    }
}
