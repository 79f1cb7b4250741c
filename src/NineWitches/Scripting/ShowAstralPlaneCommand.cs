/*
 * Statements "show-astral-plane" and "hide-astral-plane", allowed in any coding context, that
 * enter or exit the session's astral plane without waiting for the change to finish.
 */
using TinyEngine;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement("hide-astral-plane", CodingContext.Any)]
    internal sealed class HideAstralPlaneCommand : NonAwaitableCommand
    {
        internal HideAstralPlaneCommand(Script script, string source, StatementArgs args)
            : base(script, source, args)
        { }

        /// <summary>
        /// Passing immediate false asks for the non-immediate exit rather than a sudden one.
        /// </summary>
        protected override void OnExecute() => NWGame.Session.AstralPlane.Exit(immediate: false);
    }

    [TinyStatement("show-astral-plane", CodingContext.Any)]
    internal sealed class ShowAstralPlaneCommand : NonAwaitableCommand
    {
        internal ShowAstralPlaneCommand(Script script, string source, StatementArgs args)
            : base(script, source, args)
        { }

        protected override void OnExecute() => NWGame.Session.AstralPlane.Enter(immediate: false);
    }
}
