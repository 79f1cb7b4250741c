/*
 * Script statement "save-game", limited to CodingContext.Execution, with an optional entry-point
 * flag naming a routine; the routine parsed from that flag is passed to the current session's
 * EnsureSave when executed.
 */
using TinyEngine;

namespace SylaTo.Scripting
{
    [TinyStatement("save-game", CodingContext.Execution)]
    sealed class SaveGameCommand : NonAwaitableCommand
    {
        internal SaveGameCommand(Script script, string source, StatementArgs args) : base(script, source, args, 0,
            Statement.EntryPointFlag)
        {
            Parser.ParseRoutineFlag(this, Statement.EntryPointFlag);
        }

        protected override void OnExecute()
        {
            var script = Parser.ParseRoutineFlag(this, Statement.EntryPointFlag);
            GameSession.Current.EnsureSave(script);
        }
    }
}
