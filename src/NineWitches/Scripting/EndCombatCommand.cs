/*
 * Statements "begin-combat" and "end-combat", valid only in the execution context, that call the
 * session's BeginCombat or EndCombat when they run.
 */
using TinyEngine;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement("end-combat", CodingContext.Execution)]
    internal sealed class EndCombatCommand : NonAwaitableCommand
    {
        public EndCombatCommand(Script script, string source, StatementArgs args) : base(script, source, args)
        { }

        /// <summary>
        /// Nothing here checks whether combat is active; that is left to the session.
        /// </summary>
        protected override void OnExecute() => NWGame.Session.EndCombat();
    }

    [TinyStatement("begin-combat", CodingContext.Execution)]
    internal sealed class BeginCombatCommand : NonAwaitableCommand
    {
        public BeginCombatCommand(Script script, string source, StatementArgs args) : base(script, source, args)
        { }

        protected override void OnExecute() => NWGame.Session.BeginCombat();
    }
}
