/*
 * Implements a runtime script statement that revives every damageable thing matched by clause 0.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the revive Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("revive", SylaTo.Scripting.CodingContext.Execution)]
    internal sealed class ReviveCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        /// <summary>
        /// CheckEntities takes the clause text and can return several things.
        /// </summary>
        public ReviveCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 1) => CheckEntities<DamageableThing>(args.Clauses[0]);
        #endregion Lifecycle

        #region Protected methods

        protected override void OnExecute()
        {
            // Null entries in the result are skipped.
            foreach (DamageableThing thing in CheckEntities<DamageableThing>(Args.Clauses[0])) thing?.Revive();
        }
        #endregion Protected methods
    }
}
