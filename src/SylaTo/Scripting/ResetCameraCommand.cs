/*
 * Script statement "reset-camera", taking no clauses, that calls Reset on the current session's
 * room camera when executed.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("reset-camera", CodingContext.Execution)]
    sealed class ResetCameraCommand : NonAwaitableCommand
    {
        internal ResetCameraCommand(Script script, string source, StatementArgs args) : base(script, source, args) { }

        protected override void OnExecute()
        {
            GameSession.Current.RoomCamera.Reset();
        }
    }
}
