/*
 * Script statement that starts the flashback effect with the given integer and can hold the script
 * for as long as that effect reports it is running.
 */
using System;
using SylaTo.Scripting;

namespace NineWitches.Scripting;

[TinyStatement("flashback-effect-in", CodingContext.Execution)]
internal sealed class FlashbackEffectInCommand : AwaitableCommand
{
    internal FlashbackEffectInCommand(Script script, string source, StatementArgs args)
        : base(script, source, args, 1)
    {
        Parser.ParseInt32(this, 0);
    }

    protected override void OnExecute()
    {
        NWGame.Session.Environment.FlashbackEffect.In(Parser.ParseInt32(this, 0));
    }

    public override bool IsAwaiting => NWGame.Session.Environment.FlashbackEffect.IsRunning;
}
