/*
 * Implements a script statement with no clauses that calls Location.EmmitNoise, passing a duration
 * only when the duration flag is present.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the emmit-noise Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("emmit-noise", SylaTo.Scripting.CodingContext.Any)]
    internal sealed class EmmitNoiseCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        /// <summary>
        /// The duration flag is parsed here with its result discarded, and execution parses it
        /// again.
        /// </summary>
        internal EmmitNoiseCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 0, SylaTo.Scripting.Statement.DurationFlag) => Parser.ParseInt32Flag(this, SylaTo.Scripting.Statement.DurationFlag);
        #endregion Lifecycle

        #region Protected methods

        protected override void OnExecute()
        {
            // Without the flag, the parameterless overload runs and the duration is left to
            // Location.
            if (HasFlag(SylaTo.Scripting.Statement.DurationFlag)) Location.EmmitNoise(Parser.ParseInt32Flag(this, SylaTo.Scripting.Statement.DurationFlag));
            else Location.EmmitNoise();
        }
        #endregion Protected methods
    }
}
