/*
 * Base for tween commands with seven clauses: a thing, 'style', a style, 'to', an end value
 * (clause 4), 'duration' and an integer duration, plus optional bounce flags.
 */
namespace SylaTo.Scripting
{
	internal abstract class TweenCommand : AwaitableCommand
	{
		protected static int EndValueIndex = 4;

		protected TweenCommand(Script script, string source, StatementArgs args, params string[] flags)
			: base(script, source, args, 7, flags)
		{
			CheckEntity<Thing>(0);
			CheckKeyword(1, "style");
			CheckKeyword(3, "to");
			CheckKeyword(5, "duration");

			// Parsing here makes a bad style, duration or bounce flag fail when the command is
			// built. The parsed values are then discarded.
			ParseCommonClauses(out var style, out var duration, out var bounce, out var bounceDelay);
		}

		protected void ParseCommonClauses(out TinyEngine.TweenStyle style, out int duration, out int bounce, out int bounceDelay)
		{
			style = Parser.ParseEnum<TinyEngine.TweenStyle>(this, 2);
			duration = Parser.ParseInt32(this, 6);

			bounce = Parser.ParseInt32Flag(this, BouncesFlag);
			bounceDelay = Parser.ParseInt32Flag(this, BounceDelayFlag);
		}
	}
}
