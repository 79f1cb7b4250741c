/*
 * Statement "[-]" that clears the named gameplay option bits from the session. If the session
 * holds A and B, clearing A leaves only B; clearing an unset option changes nothing.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting;

[TinyStatement("[-]")]
internal sealed class GameplayOptionOffCommand : NonAwaitableCommand
{
    internal GameplayOptionOffCommand(Script script, string source, StatementArgs args)
        : base(script, source, args, 1)
    {
        Parser.ParseEnum<GameplayOptions>(this, 0);
    }

    protected override void OnExecute()
    {
        var session = NWGame.Session;
        session.GameplayOptions &= ~Parser.ParseEnum<GameplayOptions>(this, 0);
    }
}
