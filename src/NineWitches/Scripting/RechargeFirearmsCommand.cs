/*
 * Implements a script statement whose single clause names a character whose firearms are
 * recharged.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the recharge-firearms Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("recharge-firearms", SylaTo.Scripting.CodingContext.Any)]
    internal sealed class RechargeFirearmsCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        /// <summary>
        /// The character is checked once when the statement is built.
        /// </summary>
        public RechargeFirearmsCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 1) => CheckEntity<Character>(0);
        #endregion Lifecycle

        #region Protected methods

        /// <summary>
        /// The character is resolved again at execution, and a null result skips the call.
        /// </summary>
        protected override void OnExecute() => CheckEntity<Character>(0)?.RechargeFirearms();
        #endregion Protected methods
    }
}
