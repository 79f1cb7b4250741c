/*
 * Script statement that makes a named light area of a location blink, with an interval, a count, a
 * color and a tween style that defaults to Linear. The constructor checks at build time that the
 * area exists and that each keyword and value is in place. OnExecute parses them again and calls
 * Blink without waiting.
 */
using System;
using System.Linq;
using SylaTo.Scripting;
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.Scripting;

[TinyStatement("blink-light-area", CodingContext.Execution)]
internal sealed class BlinkLightAreaCommand : NonAwaitableCommand
{
    public BlinkLightAreaCommand(Script script, string source, StatementArgs args)
        : base(script, source, args, 8, Statement.TweenFlag)
    {
        var location = CheckEntity<Location>(0);

        CheckName(1);

        if (!location.LightAreas.Contains(args.Clauses[1]))
        {
            ScriptExceptionBuilder.ThrowLightAreaNotFoundError(this, args.Clauses[0]);
        }

        // Clauses read "<location> <area> interval <n> count <n> color <color>".
        CheckKeyword(2, "interval");
        Parser.ParseInt32(this, 3);
        CheckKeyword(4, "count");
        Parser.ParseInt32(this, 5);
        CheckKeyword(6, "color");
        Parser.ParseColor(this, 7);
        Parser.ParseEnumFlag<TweenStyle>(this, Statement.TweenFlag);
    }

    protected override void OnExecute()
    {
        var location = CheckEntity<Location>(0);

        if (location == null) { return; }

        var lightArea = location.LightAreas.Find(Args.Clauses[1]);
        var tweenStyle = Parser.ParseEnumFlag<TweenStyle>(this, Statement.TweenFlag, TweenStyle.Linear);
        int interval = Parser.ParseInt32(this, 3);
        int count = Parser.ParseInt32(this, 5);
        var color = Parser.ParseColor(this, 7);

        // An area that cannot be found at run time is skipped silently.
        if (lightArea == null) { return; }

        lightArea.Blink(tweenStyle, interval, count, color);
    }
}
