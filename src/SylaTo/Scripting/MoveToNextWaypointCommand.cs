/*
 * Sends a thing to the next waypoint of a named route in the current room, either by moving it or
 * by placing it there immediately. The source field remembers the thing so IsAwaiting can hold the
 * script while it moves. The field is cleared when no wait applies and when execution completes.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("move-to-next-waypoint", CodingContext.Execution)]
    internal sealed class MoveToNextWaypointCommand : AwaitableCommand
    {
        /// <summary>
        /// Null means there is nothing to wait for; IsAwaiting checks this.
        /// </summary>
        private Thing source;

        internal MoveToNextWaypointCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 2, Statement.ImmediateFlag)
        {
            CheckEntity<Thing>(0);
            CheckName(1);
        }

        protected override void OnExecutionCompleted()
        {
            // Clears the reference once execution is done, so a later poll cannot keep waiting on
            // an old thing.
            source = null;
        }

        protected override void OnExecute()
        {
            source = CheckEntity<Thing>(0);
            // A missing thing, or one outside a room, leaves source set, but IsAwaiting then
            // depends only on that thing's IsMoving.
            if (source == null || !source.IsInRoom)
            {
                return;
            }

            Route route = GameSession.Current.Room.GetRoute(Args.Clauses[1]);
            if (route == null)
            {
                return;
            }

            // The route picks the next waypoint from the thing's current position.
            var nextWaypoint = route.GetNextWaypoint(source.Position);
            if (HasFlag(Statement.ImmediateFlag))
            {
                source.Position = nextWaypoint;
            }
            else
            {
                source.MoveTo(nextWaypoint);
            }

            // An immediate jump has no movement to wait for, and an un-awaited statement must not
            // hold the script. Both cases clear source.
            if (!Args.Await || HasFlag(Statement.ImmediateFlag))
            {
                source = null;
            }
        }

        public override bool IsAwaiting => source != null && source.IsMoving;
    }
}
