/*
 * Script statement, allowed in any context, that tweens screen brightness to a value with a given
 * tween style over a duration. Clauses read "<value> style <style> duration <n>". They are checked
 * when the script is built and parsed again when run.
 */
#nullable disable

using System;
using System.Linq;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting;

[TinyStatement("change-brightness", CodingContext.Any)]
internal sealed class ChangeBrightnessCommand : NonAwaitableCommand
{
    public ChangeBrightnessCommand(Script script, string source, StatementArgs args)
        : base(script, source, args, 5)
    {
        Parser.ParseFloat(this, 0);
        CheckKeyword(1, "style");
        Parser.ParseEnum<TweenStyle>(this, 2);
        CheckKeyword(3, "duration");
        Parser.ParseInt32(this, 4);
    }

    protected override void OnExecute()
    {
        float brightness = Parser.ParseFloat(this, 0);
        var tweenStyle = Parser.ParseEnum<TweenStyle>(this, 2);
        int duration = Parser.ParseInt32(this, 4);

        NWGame.Session.Environment.ScreenEffects.ChangeBrightness(brightness, tweenStyle, duration);
    }
}
