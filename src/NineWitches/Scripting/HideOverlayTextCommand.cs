/*
 * Implements a script statement that hides one overlay text by name over a given duration. The
 * syntax is the name, the keyword duration, then an integer.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the hide-overlay-text Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("hide-overlay-text", SylaTo.Scripting.CodingContext.Any)]
    internal sealed class HideOverlayTextCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        internal HideOverlayTextCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 3)
        {
            CheckName(0);
            CheckKeyword(1, "duration");
            // This parse is only a check; the value is parsed again at execution.
            Parser.ParseInt32(this, 2);
        }
        #endregion Lifecycle

        #region Protected methods

        protected override void OnExecute()
        {
            // Clause 0 is passed to Hide as the name of the overlay text.
            string name = Args.Clauses[0];
            int duration = Parser.ParseInt32(this, 2);
            NWGame.Session.OverlayTexts.Hide(name, duration);
        }
        #endregion Protected methods
    }
}
