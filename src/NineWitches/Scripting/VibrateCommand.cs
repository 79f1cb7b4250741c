/*
 * Script statement "vibrate" that shakes a 2.5D thing; it takes five arguments in a fixed order:
 * the entity, the keyword "duration", an integer, the keyword "intensity", and a float between 0
 * and 1.
 */
using TinyEngine;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement("vibrate", CodingContext.Execution)]
    internal sealed class VibrateCommand : NonAwaitableCommand
    {
        public VibrateCommand(Script script, string source, StatementArgs args) : base(script, source, args, 5)
        {
            CheckEntity<Thing25D>(0);
            CheckKeyword(1, "duration");
            Parser.ParseInt32(this, 2);
            CheckKeyword(3, "intensity");
            // An intensity outside 0 to 1 raises a script error when the statement is built.
            if (!GameHelper.IsBetween(Parser.ParseFloat(this, 4), 0f, 1f))
                ScriptExceptionBuilder.ThrowValueOutOfRangeError(this, 0f, 1f);
        }

        protected override void OnExecute()
        {
            var target = CheckEntity<Thing25D>(0);
            // If the entity cannot be resolved at run time, the statement does nothing.
            if (target is null)
                return;

            var duration = Parser.ParseInt32(this, 2);
            var intensity = Parser.ParseFloat(this, 4);

            target.Vibrate(duration, intensity);
        }
    }
}
