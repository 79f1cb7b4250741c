/*
 * Handles a declare-state line: during session setup it adds its one name clause as a state of the
 * thing whose declaration script runs it.
 */
namespace SylaTo.Scripting
{
    /// <summary>
    /// "declare-state Name" in a thing declaration: a state the thing may take.
    /// </summary>
    [TinyStatement("declare-state", CodingContext.ThingDeclaration)]
    internal sealed class DeclareStateCommand : NonAwaitableCommand
    {
        internal DeclareStateCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 1)
        {
            var thing = CheckEntity<Thing>(script.EntityName);
            // Transient things are left out of save files; this rejects them, and any declaration
            // made once the session has left Initializing.
            if (GameSession.Current.State != GameSessionState.Initializing || thing.IsTransient)
            {
                ScriptExceptionBuilder.ThrowParseError(this, "Only things created while the session starts, and not transient, can declare states.");
            }

            thing.DeclareState(CheckName(0));
        }
    }
}
