/*
 * Implements a script statement, usable in any coding context, that takes no clauses and empties
 * the HUD option menu through its Clear method.
 */
namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the clear-option-blocks Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("clear-option-blocks", SylaTo.Scripting.CodingContext.Any)]
    internal sealed class ClearOptionBlocksCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        /// <summary>
        /// Zero clauses and no flags are accepted.
        /// </summary>
        internal ClearOptionBlocksCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 0) { }

        #endregion Lifecycle

        #region Protected methods

        protected override void OnExecute() => NWGame.Session.HUD.OptionMenu.Clear();
        #endregion Protected methods
    }
}
