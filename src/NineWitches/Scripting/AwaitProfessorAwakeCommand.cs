/*
 * Does nothing when run and takes no clauses; it holds the script until the professor's trance is
 * no longer in progress.
 */
using SylaTo;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement( "await-professor-awake", CodingContext.Execution )]
    [ForceAwait]
    internal sealed class AwaitProfessorAwakeCommand : AwaitableCommand
    {
        internal AwaitProfessorAwakeCommand( Script script, string source, StatementArgs args ) : base( script, source, args, 0 ) { }

        public override bool IsAwaiting => NWGame.Session.Professor.IsTranceInProgress;
    }
}
