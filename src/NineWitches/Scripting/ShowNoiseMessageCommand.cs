/*
 * Script statement that shows the HUD noise message of a quoted kind for a duration, 2000 when the
 * flag is absent, without waiting. The hide-noise-message statement can close it early.
 */
using SylaTo;
using SylaTo.Scripting;

namespace NineWitches.Scripting;

[TinyStatement("show-noise-message")]
internal sealed class ShowNoiseMessageCommand : NonAwaitableCommand
{
    internal ShowNoiseMessageCommand(Script script, string source, StatementArgs args)
        : base(script, source, args, 1, Statement.DurationFlag)
    {
        Parser.ParseQuotedString(this, 0);
        Parser.ParseInt32Flag(this, Statement.DurationFlag);
    }

    protected override void OnExecute()
    {
        string kind = Parser.ParseQuotedString(this, 0);
        int duration = Parser.ParseInt32Flag(this, Statement.DurationFlag, 2000);

        NWGame.Session.HUD.NoiseMessage.Show(kind, duration);
    }
}
