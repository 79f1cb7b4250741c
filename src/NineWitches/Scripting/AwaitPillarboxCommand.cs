/*
 * Script statement "await-pillarbox" that holds the script while the HUD's pillarbox animation
 * runs; it starts no animation itself.
 */
using TinyEngine;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement("await-pillarbox", CodingContext.Execution), ForceAwait]
    internal sealed class AwaitPillarboxCommand : AwaitableCommand
    {
        internal AwaitPillarboxCommand(Script script, string source, StatementArgs args)
            : base(script, source, args)
        { }

        public override bool IsAwaiting => NWGame.Session.HUD.Pillarbox.IsAnimationRunning;
    }
}
