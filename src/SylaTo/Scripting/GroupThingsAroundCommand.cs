/*
 * Gathers things around a point within a radius, optionally capped to a number of things. The work
 * is handed to the room service for the current room.
 */
using Microsoft.Xna.Framework;

namespace SylaTo.Scripting
{
    [TinyStatement("group-things-around", CodingContext.Execution)]
    internal sealed class GroupThingsAroundCommand : NonAwaitableCommand
    {
        public GroupThingsAroundCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 5, Statement.AmountFlag)
        {
            // Expected clause layout: entity, "position", vector, "radius", integer. The amount
            // flag is optional.
            CheckEntity<Thing>(0);

            CheckKeyword(1, "position");
            Parser.ParseVector2(this, 2);

            CheckKeyword(3, "radius");
            Parser.ParseInt32(this, 4);

            Parser.ParseInt32Flag(this, Statement.AmountFlag);
        }

        protected override void OnExecute()
        {
            Vector2 position = Parser.ParseVector2(this, 2);
            int radius = Parser.ParseInt32(this, 4);
            // Without the amount flag the cap is int.MaxValue, so every matching thing can be
            // grouped.
            int amount = Parser.ParseInt32Flag(this, Statement.AmountFlag, int.MaxValue);

            // Clause 0 is passed as its raw text, not as a resolved entity, so the room service
            // decides what it matches.
            RoomService.GroupAroundThings(GameSession.Current.Room, Args.Clauses[0], position, radius, amount);
        }
    }
}
