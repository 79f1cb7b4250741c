/*
 * Script statement "await-fish-laugh" that, while the session is in the cave lagoon, calls the
 * lagoon's Laugh on each update until it returns true, and then lets the script go on.
 */
using Microsoft.Xna.Framework;
using TinyEngine;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement("await-fish-laugh", CodingContext.Execution), ForceAwait]
    internal sealed class AwaitFishLaughCommand : AwaitableCommand
    {
        public AwaitFishLaughCommand(Script script, string source, StatementArgs args)
            : base(script, source, args)
        { }

        protected override void OnExecute()
        {
            // Outside the lagoon the command counts as done from the start, so the script does not
            // block.
            done = !(NWGame.Session.Location is Locations.CaveLagoon);
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            // Once Laugh has returned true it is not called again.
            if (!done)
            {
                if (NWGame.Session.Location is Locations.CaveLagoon lagoon)
                    done = lagoon.Laugh();
            }
        }

        public override bool IsAwaiting => !done;
        private bool done;
    }
}
