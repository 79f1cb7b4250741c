/*
 * Implements a runtime script statement with no clauses that hides the HUD message panel. It makes
 * the same call as the hide-message statement but is limited to the execution context.
 */
namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the hide-tip Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("hide-tip", SylaTo.Scripting.CodingContext.Execution)]
    internal sealed class HideTipCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        public HideTipCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 0, SylaTo.Scripting.Statement.ImmediateFlag)
        {
        }
        #endregion Lifecycle

        #region Protected methods

        /// <summary>
        /// The immediate flag is forwarded as Hide's argument, true only when present.
        /// </summary>
        protected override void OnExecute() => NWGame.Session.HUD.Message.Hide(HasFlag(SylaTo.Scripting.Statement.ImmediateFlag));
        #endregion Protected methods
    }
}
