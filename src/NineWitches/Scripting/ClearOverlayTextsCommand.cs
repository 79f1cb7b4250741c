/*
 * Implements a script statement, usable in any coding context, that takes no clauses and removes
 * every session overlay text by calling Clear on the collection.
 */
namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the clear-overlay-texts Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("clear-overlay-texts", SylaTo.Scripting.CodingContext.Any)]
    internal sealed class ClearOverlayTextsCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        /// <summary>
        /// Zero clauses and no flags are accepted.
        /// </summary>
        internal ClearOverlayTextsCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 0) { }

        #endregion Lifecycle

        #region Protected methods

        protected override void OnExecute()
        {
            NWGame.Session.OverlayTexts.Clear();
        }
        #endregion Protected methods
    }
}
