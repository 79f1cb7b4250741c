/*
 * Implements a script statement, usable in any coding context, that takes no clauses and removes
 * the top block from the HUD option menu through PopBlock.
 */
namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the pop-option-block Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("pop-option-block", SylaTo.Scripting.CodingContext.Any)]
    internal sealed class PopOptionBlockCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        internal PopOptionBlockCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 0) { }

        #endregion Lifecycle

        #region Protected methods

        /// <summary>
        /// Which block becomes current afterward is decided by the option menu.
        /// </summary>
        protected override void OnExecute() => NWGame.Session.HUD.OptionMenu.PopBlock();
        #endregion Protected methods
    }
}
