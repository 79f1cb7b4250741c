namespace SylaTo.Scripting {

    #region PauseRoutineCommand

    /// <summary>
    /// Only valid in execution scripts, because pausing needs a running script machine.
    /// </summary>
    [TinyStatement("pause-routine", CodingContext.Execution)]
    internal sealed class PauseRoutineCommand : NonAwaitableCommand {

        #region Constructors

        /// <summary>
        /// Takes one argument. The routine is checked when the command is constructed, so a bad
        /// name fails when the script is built.
        /// </summary>
        internal PauseRoutineCommand(Script script, string source, StatementArgs args) : base(script, source, args, 1) {
            this.CheckRoutine(0);
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// The routine is resolved again when the command runs and is then handed to the script
        /// machine to pause.
        /// </summary>
        protected override void OnExecute() {

            // we handle the pause by indicating to the script machine that the script
            // has been paused.
            GameSession.Current.ScriptMachine.PauseScript(this.CheckRoutine(0));
        }

        #endregion
    }

    #endregion
}
