/*
 * Script statement that makes a character play a named animation and holds the script for a span
 * of time. OnExecute starts acting and the animation. OnUpdate counts the span down by elapsed
 * milliseconds, and IsAwaiting stays true until it reaches zero. OnExecutionCompleted then ends
 * acting.
 */
using System;
using SylaTo.Scripting;
using TinyEngine;
using Microsoft.Xna.Framework;

namespace NineWitches.Scripting;

[TinyStatement("await-acting", CodingContext.Execution)]
[ForceAwait]
internal sealed class AwaitActingCommand : AwaitableCommand
{
    private SpriteAnimation animation;
    private int duration;

    public AwaitActingCommand(Script script, string source, StatementArgs args)
        : base(script, source, args, 2, Statement.DurationFlag, Statement.LoopedFlag, Statement.ReverseFlag)
    {
        // An awaited looped animation with no duration would never count down to an end, so it is
        // rejected when the script is built.
        if (Args.Await && HasFlag(Statement.LoopedFlag) && !HasFlag(Statement.DurationFlag))
        {
            ScriptExceptionBuilder.ThrowEndlessLoopError(this);
        }

        Parser.ParseInt32Flag(this, Statement.DurationFlag);
    }

    protected override void OnExecute()
    {
        var character = CheckEntity<Character>(0);

        if (character == null)
        {
            return;
        }

        animation = character.Animations.GetAnimation(Args.Clauses[1]);

        if (animation == null)
        {
            return;
        }

        // Without the duration flag the animation's own duration is used; a zero or negative value
        // ends the wait at once.
        duration = Parser.ParseInt32Flag(this, Statement.DurationFlag, animation.Duration);

        character.BeginActing();
        character.PlayAnimation(animation.Name, HasFlag(Statement.LoopedFlag),
            HasFlag(Statement.ReverseFlag) ?
            AnimationDirection.Reverse : AnimationDirection.Forward);
    }

    protected override void OnExecutionCompleted()
    {
        CheckEntity<Character>(0)?.EndActing();
    }

    protected override void OnUpdate(GameTime gameTime)
    {
        if (duration > 0)
        {
            // The count may drop below zero on the last frame; only its sign matters to
            // IsAwaiting.
            duration -= gameTime.ElapsedGameTime.Milliseconds;
        }
    }

    public override bool IsAwaiting => animation != null && duration > 0;
}
