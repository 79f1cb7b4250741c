/*
 * Implements a script statement that sets the session environment's wind intensity to the enum
 * value named by its single clause.
 */
namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the set-wind-intensity Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("set-wind-intensity", SylaTo.Scripting.CodingContext.Any)]
    internal sealed class SetWindIntensityCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        /// <summary>
        /// The result is discarded here, and execution parses the clause again before assigning it.
        /// </summary>
        internal SetWindIntensityCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 1) => SylaTo.Scripting.Parser.ParseEnum<NineWitches.Environment.WindIntensity>(this, 0);
        #endregion Lifecycle

        #region Protected methods

        protected override void OnExecute() => NWGame.Session.Environment.WindIntensity = SylaTo.Scripting.Parser.ParseEnum<NineWitches.Environment.WindIntensity>(this, 0);
        #endregion Protected methods
    }
}
