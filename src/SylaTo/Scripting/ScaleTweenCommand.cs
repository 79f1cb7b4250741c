/*
 * Script statement "scale-tween" that starts a Vector2 tween from a thing's current scale to an
 * end value and stores it as the thing's scale tween, doing nothing if the thing is null. The end
 * value is parsed with no default, unlike the position tween, and there is no relative flag.
 */
using TinyEngine;

namespace SylaTo.Scripting
{
    [TinyStatement("scale-tween")]
    sealed class ScaleTweenCommand : TweenCommand
    {
        internal ScaleTweenCommand(Script script, string source, StatementArgs args) : base(script, source, args,
            Statement.BouncesFlag, Statement.BounceDelayFlag, Statement.DecimalsFlag)
        {
            Parser.ParseInt32Flag(this, Statement.DecimalsFlag);
            Parser.ParseVector2(this, EndValueIndex);
            ParseCommonClauses(out var _, out int _, out var _, out var _);
        }

        protected override void OnExecute()
        {
            var thing = CheckEntity<Thing>(0);
            if (thing == null)
                return;
            var endValue = Parser.ParseVector2(this, EndValueIndex);
            ParseCommonClauses(out var style, out int lengthMs, out int repeats, out int bounceDelay);
            var tween = new Vector2Tween()
            {
                BounceDelay = bounceDelay,
                Decimals = Parser.ParseInt32Flag(this, Statement.DecimalsFlag, -1)
            };
            // Example: a thing at scale (1, 1) with an end value of (2, 2) grows to double size
            // over lengthMs.
            tween.Start(style, thing.Scale, endValue, lengthMs, repeats);
            thing.Tweens.ScaleTween = tween;
        }
    }
}
