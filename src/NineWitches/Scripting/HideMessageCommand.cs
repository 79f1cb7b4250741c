/*
 * Implements a script statement, usable in any coding context, that takes no clauses and hides the
 * HUD message, with an immediate flag passed through to Hide.
 */
namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the hide-message Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("hide-message", SylaTo.Scripting.CodingContext.Any)]
    internal sealed class HideMessageCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        internal HideMessageCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 0, SylaTo.Scripting.Statement.ImmediateFlag)
        {
        }
        #endregion Lifecycle

        #region Protected methods

        /// <summary>
        /// Hide receives true only when the immediate flag is present.
        /// </summary>
        protected override void OnExecute() => NWGame.Session.HUD.Message.Hide(HasFlag(SylaTo.Scripting.Statement.ImmediateFlag));
        #endregion Protected methods
    }
}
