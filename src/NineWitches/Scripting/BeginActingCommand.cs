/*
 * Implements a runtime script statement that puts a character into acting mode and plays one of
 * its named animations. Clause 0 names the character and clause 1 the animation. Flags set
 * looping, reverse playback and the random argument passed to PlayAnimation.
 */
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the begin-acting Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("begin-acting", SylaTo.Scripting.CodingContext.Execution)]
    internal sealed class BeginActingCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        public BeginActingCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 2, SylaTo.Scripting.Statement.LoopedFlag, SylaTo.Scripting.Statement.RandomFlag, SylaTo.Scripting.Statement.ReverseFlag) => CheckEntity<Character>(0);
        #endregion Lifecycle

        #region Protected methods

        protected override void OnExecute()
        {
            Character actor = CheckEntity<Character>(0);
            if (actor == null) return;
            SpriteAnimation animation = actor.Animations.GetAnimation(Args.Clauses[1]);
            // An unknown animation name returns before BeginActing, so the character is not
            // switched into acting mode.
            if (animation == null) return;
            actor.BeginActing();
            // The reverse flag selects the Reverse direction; otherwise playback runs Forward.
            actor.PlayAnimation(animation.Name, HasFlag(SylaTo.Scripting.Statement.LoopedFlag), HasFlag(SylaTo.Scripting.Statement.ReverseFlag) ? TinyEngine.AnimationDirection.Reverse : TinyEngine.AnimationDirection.Forward, HasFlag(SylaTo.Scripting.Statement.RandomFlag));
        }
        #endregion Protected methods
    }
}
