/*
 * Script statement "await-pickup-message", allowed in any coding context, that holds the script
 * for as long as the HUD shows a pickup message.
 */
using TinyEngine;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement("await-pickup-message", CodingContext.Any), ForceAwait]
    internal sealed class AwaitPickupMessageCommand : AwaitableCommand
    {
        internal AwaitPickupMessageCommand(Script script, string source, StatementArgs args) : base(script, source, args)
        { }

        public override bool IsAwaiting => NWGame.Session.HUD.IsPickupMessageVisible;
    }
}
