/*
 * Script statement "position-tween" that starts a Vector2 tween from a thing's current position to
 * an end value and stores it as the thing's position tween. With the relative flag the end value
 * is an offset added to the current position. The thing is kept in a field only when the statement
 * is awaited, and IsAwaiting stays true while that thing still holds a position tween.
 */
using Microsoft.Xna.Framework;
using TinyEngine;

namespace SylaTo.Scripting
{
    [TinyStatement("position-tween")]
    sealed class PositionTweenCommand : TweenCommand
    {
        Thing thing;

        internal PositionTweenCommand(Script script, string source, StatementArgs args) : base(script, source, args,
            Statement.BouncesFlag, Statement.BounceDelayFlag, Statement.DecimalsFlag, Statement.RelativeFlag)
        {
            Parser.ParseInt32Flag(this, Statement.DecimalsFlag);
            Parser.ParseVector2(this, EndValueIndex);
            ParseCommonClauses(out var _, out int _, out var _, out var _);
        }

        protected override void OnExecute()
        {
            thing = CheckEntity<Thing>(0);
            if (thing == null)
                return;
            // An "x" or "y" component keeps the current position's value, or zero for a relative
            // offset, so that axis stays in place.
            var endValue = Parser.ParseVector2(this, EndValueIndex, HasFlag(Statement.RelativeFlag) ? Vector2.Zero : thing.Position);
            if (HasFlag(Statement.RelativeFlag))
                endValue = thing.Position + endValue;
            ParseCommonClauses(out var style, out int lengthMs, out int repeats, out int bounceDelay);
            var tween = new Vector2Tween()
            {
                BounceDelay = bounceDelay,
                Decimals = Parser.ParseInt32Flag(this, Statement.DecimalsFlag, -1)
            };
            tween.Start(style, thing.Position, endValue, lengthMs, repeats);
            thing.Tweens.PositionTween = tween;
            if (!Args.Await)
                thing = null;
        }

        public override bool IsAwaiting
        {
            // Null when not awaited or when the thing was null, which makes this false at once.
            get { return thing?.Tweens.PositionTween != null; }
        }
    }
}
