/*
 * Moves a thing to a position and can hold the script until it arrives. The thing field carries
 * the moving thing from OnExecute to IsAwaiting; it is set to null whenever no wait is needed.
 * ReachDestination applies the unparent and face flags once the destination is reached. It is
 * passed to MoveTo as a callback, or called directly when no move is started.
 */
using Microsoft.Xna.Framework;

namespace SylaTo.Scripting
{
    [TinyStatement("move", CodingContext.Execution)]
    internal sealed class MoveCommand : AwaitableCommand
    {
        /// <summary>
        /// Non-null only while a started move is in progress; IsAwaiting depends on this.
        /// </summary>
        private Thing thing;

        internal MoveCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 3, Statement.AnywhereFlag, Statement.AnyEndFlag, Statement.FaceFlag, Statement.FastFlag, Statement.MinimumDistanceFlag, Statement.PrecisionFlag, Statement.RelativeFlag, Statement.UnparentFlag)
        {
            CheckEntity<Thing>(0);
            CheckKeyword(1, "to");
            // At build time only the form of the position is checked, so a zero fallback is
            // enough.
            Parser.ParsePosition(this, 2, Vector2.Zero);
            Parser.ParseEnumFlag<Side>(this, Statement.FaceFlag);
            Parser.ParseInt32Flag(this, Statement.MinimumDistanceFlag);
        }

        private void ReachDestination()
        {
            if (HasFlag(Statement.UnparentFlag))
            {
                // With the unparent flag, the thing is handed to the session to be unparented when
                // it leaves the room.
                GameSession.Current.UnparentThingOnExitRoom(thing);
            }

            if (HasFlag(Statement.FaceFlag))
            {
                Side side = Parser.ParseEnumFlag<Side>(this, Statement.FaceFlag);
                thing.FaceTo(side);
            }
        }

        protected override void OnExecute()
        {
            thing = CheckEntity<Thing>(0);
            if (thing == null)
            {
                return;
            }

            // The thing's current position supplies any fallback at execution, or zero for a relative offset.
            Vector2 target = Parser.ParsePosition(this, 2, HasFlag(Statement.RelativeFlag) ? Vector2.Zero : thing.Position);
            if (HasFlag(Statement.RelativeFlag))
            {
                // With the relative flag the clause is an offset. For example, a thing at (10,10)
                // with the offset (5,0) moves to (15,10).
                target = thing.Position + target;
            }

            int minimumDistance = Parser.ParseInt32Flag(this, Statement.MinimumDistanceFlag);
            // If the thing is already within the minimum distance, the move is skipped.
            // ReachDestination is not called, so the face and unparent flags are not applied. With
            // no flag the parsed value is used as is, and only values above zero trigger this.
            if (minimumDistance > 0 && thing.DistanceTo(target) <= minimumDistance)
            {
                thing = null;
                return;
            }

            MoveToLimit limit = MoveToLimit.Default;
            if (HasFlag(Statement.AnyEndFlag))
            {
                limit = MoveToLimit.AnyEnd;
            }

            // Anywhere is checked after AnyEnd, so it wins when both flags are present.
            if (HasFlag(Statement.AnywhereFlag))
            {
                limit = MoveToLimit.Anywhere;
            }

            // With the precision flag, a target within 2 units counts as already reached. When
            // MoveTo returns false the move was not started. In either case the destination
            // effects are applied at once and nothing is awaited.
            if ((thing.DistanceTo(target) <= 2 && HasFlag(Statement.PrecisionFlag)) ||
                !thing.MoveTo(target, limit, ReachDestination))
            {
                ReachDestination();
                thing = null;
            }
        }

        /// <summary>
        /// The wait ends when the thing stops moving to a waypoint, or at once if no move was
        /// started.
        /// </summary>
        public override bool IsAwaiting => thing != null && thing.IsMovingToWaypoint;
    }
}
