/*
 * Script statement "remove-controller <thing>" that sets the thing's Controller to null, and does
 * nothing when the thing resolves to null.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("remove-controller")]
    sealed class RemoveControllerCommand : NonAwaitableCommand
    {
        internal RemoveControllerCommand(Script script, string source, StatementArgs args) : base(script, source,
            args, 1)
        {
            CheckEntity<Thing>(0);
        }

        protected override void OnExecute()
        {
            var thing = CheckEntity<Thing>(0);
            if (thing != null)
                thing.Controller = null;
        }
    }
}
