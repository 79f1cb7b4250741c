/*
 * Paired statements that start or end the astral projection through the session and then wait: the
 * begin form waits while the astral plane is visible and the professor's trance is in progress,
 * the end form while the plane is hidden and the trance is still in progress.
 */
using TinyEngine;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement("end-astral-projection", CodingContext.Any)]
    internal sealed class EndAstralProjectionCommand : AwaitableCommand
    {
        internal EndAstralProjectionCommand(Script script, string source, StatementArgs args)
            : base(script, source, args)
        { }

        protected override void OnExecute() => NWGame.Session.EndAstralProjection();
        /// <summary>
        /// The wait ends as soon as the trance is over or the plane is visible again.
        /// </summary>
        public override bool IsAwaiting => !NWGame.Session.AstralPlane.IsVisible && NWGame.Session.Professor.IsTranceInProgress;
    }

    [TinyStatement("begin-astral-projection", CodingContext.Any)]
    internal sealed class BeginAstralProjectionCommand : AwaitableCommand
    {
        internal BeginAstralProjectionCommand(Script script, string source, StatementArgs args)
            : base(script, source, args)
        { }

        protected override void OnExecute() => NWGame.Session.BeginAstralProjection();
        public override bool IsAwaiting => NWGame.Session.AstralPlane.IsVisible && NWGame.Session.Professor.IsTranceInProgress;
    }
}
