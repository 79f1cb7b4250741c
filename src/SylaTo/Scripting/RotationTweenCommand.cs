/*
 * Script statement "rotation-tween" that starts a float tween from a thing's current rotation to
 * an absolute end value and stores it as the thing's rotation tween, doing nothing if the thing is
 * null. Unlike the position tween it keeps no reference to the thing, defines no IsAwaiting
 * override and accepts no relative flag.
 */
using TinyEngine;

namespace SylaTo.Scripting
{
    [TinyStatement("rotation-tween")]
    sealed class RotationTweenCommand : TweenCommand
    {
        internal RotationTweenCommand(Script script, string source, StatementArgs args) : base(script, source, args,
            Statement.BouncesFlag, Statement.BounceDelayFlag, Statement.DecimalsFlag)
        {
            Parser.ParseInt32Flag(this, Statement.DecimalsFlag);
            Parser.ParseFloat(this, EndValueIndex); // Check if the clause is a valid float
            ParseCommonClauses(out var _, out int _, out var _, out var _);
        }

        protected override void OnExecute()
        {
            var thing = CheckEntity<Thing>(0);
            if (thing == null)
                return;
            float endValue = Parser.ParseFloat(this, EndValueIndex);
            ParseCommonClauses(out var style, out int lengthMs, out int repeats, out int bounceDelay);
            var tween = new FloatTween()
            {
                BounceDelay = bounceDelay,
                Decimals = Parser.ParseInt32Flag(this, Statement.DecimalsFlag, -1)
            };
            // Example: a thing at rotation 0 with an end value of 3.14 tweens from 0 to 3.14 over
            // lengthMs.
            tween.Start(style, thing.Rotation, endValue, lengthMs, repeats);
            thing.Tweens.RotationTween = tween;
        }
    }
}
