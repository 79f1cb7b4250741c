/*
 * Script statement "place <thing> into <room> at <position>" that stops a thing moving, sets its
 * position, adds it to the room's inventory, resets it to face right, and optionally flips it or
 * moves the room camera to it. The constructor runs the same entity, keyword and position checks
 * once when built, and OnExecute repeats them against the live entities.
 */
using Microsoft.Xna.Framework;

namespace SylaTo.Scripting
{
    [TinyStatement("place")]
    sealed class PlaceCommand : NonAwaitableCommand
    {
        internal PlaceCommand(Script script, string source, StatementArgs args) : base(script, source, args, 5,
            Statement.FlipFlag, Statement.FocusFlag)
        {
            CheckEntity<Thing>(0);
            CheckKeyword(1, "into");
            CheckEntity<Room>(2);
            CheckKeyword(3, "at");
            Parser.ParsePosition(this, 4, Vector2.Zero);
        }

        protected override void OnExecute()
        {
            Thing thing = CheckEntity<Thing>(0);
            if (thing == null)
                return;
            thing.StopMoving();
            Room room = CheckEntity<Room>(2);
            // The position parse defaults to the thing's current position here, not to the
            // Vector2.Zero the constructor used.
            thing.Position = Parser.ParsePosition(this, 4, thing.Position);
            room.Inventory.Add(thing);
            thing.FaceRight();
            if (HasFlag(Statement.FlipFlag))
                thing.FlipHorizontally();
            if (HasFlag(Statement.FocusFlag))
                GameSession.Current.RoomCamera.Position = thing.Position;
        }
    }
}
