/*
 * Implements a runtime script statement that takes a damageable thing out of acting mode. It calls
 * EndActing normally, or TerminateActing when the all flag is given.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the end-acting Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("end-acting", SylaTo.Scripting.CodingContext.Execution)]
    internal sealed class EndActingCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        public EndActingCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 1, SylaTo.Scripting.Statement.AllFlag) => CheckEntity<DamageableThing>(0);
        #endregion Lifecycle

        #region Protected methods

        protected override void OnExecute()
        {
            // If the entity resolves to null, the null-conditional call skips it.
            if (HasFlag(SylaTo.Scripting.Statement.AllFlag)) CheckEntity<DamageableThing>(0)?.TerminateActing();
            else CheckEntity<DamageableThing>(0)?.EndActing();
        }
        #endregion Protected methods
    }
}
