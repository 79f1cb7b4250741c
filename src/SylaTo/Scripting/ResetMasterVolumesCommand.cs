/*
 * Script statement "reset-master-volumes", limited to CodingContext.Execution and taking no
 * clauses or flags, that calls ResetMasterVolumes on the TinyEngine sound engine.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("reset-master-volumes", CodingContext.Execution)]
    sealed class ResetMasterVolumesCommand : NonAwaitableCommand
    {
        internal ResetMasterVolumesCommand(Script script, string source, StatementArgs args) : base(script, source,
            args)
        { }

        protected override void OnExecute()
        {
            TinyEngine.SoundEngine.ResetMasterVolumes();
        }
    }
}
