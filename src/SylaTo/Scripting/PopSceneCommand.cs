/*
 * Script statement "pop-scene", limited to CodingContext.Execution, that takes no clauses and
 * calls PopScene on the running TinyGame instance.
 */
using TinyEngine;

namespace SylaTo.Scripting
{
    [TinyStatement("pop-scene", CodingContext.Execution)]
    sealed class PopSceneCommand : NonAwaitableCommand
    {
        internal PopSceneCommand(Script script, string source, StatementArgs args) : base(script, source, args) { }

        protected override void OnExecute()
        {
            TinyGame.Instance.PopScene();
        }
    }
}
