/*
 * Script statement that plays the soul's pass-through animation at the session's door target,
 * optionally reversed. It holds the script for 70 percent of the value that call returns, counted
 * down in OnUpdate. Example: a returned 1000 gives a 700 millisecond wait. Without a door target
 * it does not wait.
 */
#nullable disable

using SylaTo.Scripting;
using Microsoft.Xna.Framework;

namespace NineWitches.Scripting;

[TinyStatement("pass-through-door", CodingContext.Execution)]
internal sealed class PassThroughDoorCommand : AwaitableCommand
{
    private int duration;

    internal PassThroughDoorCommand(Script script, string source, StatementArgs args)
        : base(script, source, args, 0, Statement.ReverseFlag)
    {
    }

    protected override void OnExecute()
    {
        if (NWGame.Session.OutcomeTarget is Door door)
        {
            duration = (int)(NWGame.Session.Soul.PassThroughAnimation(door, HasFlag(Statement.ReverseFlag)) * .7f);
        }
        else
        {
            duration = 0;
        }
    }

    protected override void OnUpdate(GameTime gameTime)
    {
        base.OnUpdate(gameTime);

        if (duration > 0)
        {
            duration -= gameTime.ElapsedGameTime.Milliseconds;
        }
    }

    public override bool IsAwaiting => duration > 0;
}
