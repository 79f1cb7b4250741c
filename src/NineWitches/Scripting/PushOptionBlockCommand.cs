/*
 * Implements a script statement that pushes a named block, tied to a routine, onto the HUD option
 * menu. The syntax is the name, the keyword routine, then the routine.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the push-option-block Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("push-option-block", SylaTo.Scripting.CodingContext.Any)]
    internal sealed class PushOptionBlockCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        internal PushOptionBlockCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 3)
        {
            CheckName(0);
            CheckKeyword(1, "routine");
            // The routine is resolved here as a check and resolved again at execution.
            CheckRoutine(2);
        }
        #endregion Lifecycle

        #region Protected methods

        /// <summary>
        /// Clause 0 is the block name.
        /// </summary>
        protected override void OnExecute() => NWGame.Session.HUD.OptionMenu.PushBlock(Args.Clauses[0], CheckRoutine(2));
        #endregion Protected methods
    }
}
