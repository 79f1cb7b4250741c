/*
 * Script statement that hides the HUD noise message at once, without waiting.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting;

[TinyStatement("hide-noise-message")]
internal sealed class HideNoiseMessageCommand : NonAwaitableCommand
{
    internal HideNoiseMessageCommand(Script script, string source, StatementArgs args)
        : base(script, source, args)
    {
    }

    protected override void OnExecute()
    {
        NWGame.Session.HUD.NoiseMessage.Hide();
    }
}
