/*
 * Implements an awaitable runtime statement that sends a soul to the hereafter. OnExecute keeps
 * the soul only when the statement is awaited. IsAwaiting then stays true while that soul's
 * character state is SoulHereafterState.
 */
using NineWitches.Characters;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    /// <summary>
    ///  Represents the hereafter Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("hereafter", SylaTo.Scripting.CodingContext.Execution)]
    internal sealed class HereafterCommand : SylaTo.Scripting.AwaitableCommand
    {
        #region Instance fields

        /// <summary>
        /// Holds the soul while the statement waits; null means there is nothing to wait for.
        /// </summary>
        private NineWitches.Characters.Soul soul;

        #endregion Instance fields

        #region Lifecycle

        internal HereafterCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 1) => CheckEntity<Soul>(0);

        #endregion Lifecycle

        #region Protected methods

        protected override void OnExecute()
        {
            soul = CheckEntity<Soul>(0);
            if (soul == null) return;
            soul.GoToTheHereafter();
            // Clearing the field when the statement is not awaited makes IsAwaiting false at once.
            if (!Args.Await) soul = null;
        }

        #endregion Protected methods

        #region Public properties

        /// <summary>
        /// A null soul yields false, which ends the wait.
        /// </summary>
        public override bool IsAwaiting => soul?.CharacterState is SoulHereafterState;
        #endregion Public properties
    }
}
