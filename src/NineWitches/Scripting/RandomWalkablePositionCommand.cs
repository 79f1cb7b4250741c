/*
 * Script statement that moves each listed 2.5D thing to a random walkable point of its own walk
 * area. Things with no walk area, or null entries, stay where they are.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting;

[TinyStatement("random-walkable-position")]
internal sealed class RandomWalkablePositionCommand : NonAwaitableCommand
{
    internal RandomWalkablePositionCommand(Script script, string source, StatementArgs args)
        : base(script, source, args, 1, Statement.AreaFlag)
    {
        CheckEntities<Thing25D>(0);
    }

    protected override void OnExecute()
    {
        foreach (var thing in CheckEntities<Thing25D>(0))
        {
            if (thing?.WalkArea != null)
            {
                thing.Position = thing.WalkArea.RandomWalkablePoint(thing);
            }
        }
    }
}
