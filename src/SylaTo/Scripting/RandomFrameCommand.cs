/*
 * Script statement "random-frame <thing>", limited to CodingContext.Execution, that sends the
 * thing's current animation to a random frame, doing nothing if the thing or its animation is
 * null.
 */
using TinyEngine;

namespace SylaTo.Scripting
{
    [TinyStatement("random-frame", CodingContext.Execution)]
    sealed class RandomFrameCommand : NonAwaitableCommand
    {
        internal RandomFrameCommand(Script script, string source, StatementArgs args) : base(script, source, args, 1)
        {
            CheckEntity<Thing>(0);
        }

        protected override void OnExecute()
        {
            var thing = CheckEntity<Thing>(0);
            var animation = thing?.CurrentAnimation;
            animation?.GoTo(FramePosition.RandomFrame);
        }
    }
}
