/*
 * Script statement "random-position <things> polygon <points>" that parses the polygon and sets
 * the position of every thing named by the first clause, calling RandomPoint on the polygon once
 * for each thing.
 */
using TinyEngine;

namespace SylaTo.Scripting
{
    [TinyStatement("random-position")]
    sealed class RandomPositionCommand : NonAwaitableCommand
    {
        internal RandomPositionCommand(Script script, string source, StatementArgs args) : base(script, source, args, 3)
        {
            CheckEntities<Thing>(0);
            CheckKeyword(1, "polygon");
            Parser.ParsePolygon(this, 2);
        }

        protected override void OnExecute()
        {
            Thing[] things = CheckEntities<Thing>(0);
            Polygon polygon = Parser.ParsePolygon(this, 2);
            foreach (Thing thing in things)
                thing.Position = polygon.RandomPoint();
        }
    }
}
