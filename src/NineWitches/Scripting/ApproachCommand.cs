/*
 * Script statement "approach" that walks one interactive thing up to another. The constructor
 * checks the clauses and flags when the script is built. OnExecute then resolves both entities
 * again, picks a target spot and starts the move. The spot is the target's own approach position,
 * or is computed from the requested side when that position is zero. It is then shifted by the
 * offset flag and, on the earth plane, clamped to the walk area. IsAwaiting holds the script while
 * the mover walks and, unless the immediate flag is set, until the room camera has focused its
 * target.
 */
using System.Linq;
using SylaTo;
using SylaTo.Scripting;
using Microsoft.Xna.Framework;

namespace NineWitches.Scripting;

[TinyStatement("approach", CodingContext.Execution)]
internal sealed class ApproachCommand : AwaitableCommand
{
    /// <summary>
    /// Assigned at the start of every OnExecute, before any early return, so IsAwaiting only ever
    /// tracks the mover of the latest run.
    /// </summary>
    private InteractiveThing source;

    internal ApproachCommand(Script script, string source, StatementArgs args)
        : base(script, source, args, 3, Statement.ImmediateFlag, Statement.OffsetFlag, Statement.PositionFlag)
    {
        // These parses only check the flags at build time; OnExecute parses them again with
        // defaults.
        Parser.ParseEnumFlag<ApproachPosition>(this, Statement.PositionFlag);
        Parser.ParseVector2Flag(this, Statement.OffsetFlag);
        CheckEntity<InteractiveThing>(0);
        CheckKeyword(1, "to");
        CheckEntity<InteractiveThing>(2);
    }

    protected override void OnExecute()
    {
        source = CheckEntity<InteractiveThing>(0);

        if (source == null || !source.IsInRoom)
        {
            return;
        }

        var target = CheckEntity<InteractiveThing>(2);

        if (target == null || !target.IsInRoom)
        {
            return;
        }

        var approachAt = Parser.ParseEnumFlag<ApproachPosition>(this, Statement.PositionFlag, ApproachPosition.FaceToFace);
        var position = target.ApproachPosition;
        var offset = Parser.ParseVector2Flag(this, Statement.OffsetFlag, Vector2.Zero);

        // If we don't have an approach position, we calculate one based on where we're coming from.
        if (position == Vector2.Zero)
        {
            position = source.GetCurrentApproachPosition(target, approachAt);

            // The side is swapped for a player character target when the side is not Front and the
            // computed spot lies within half the target's interaction-box width. FaceToFace
            // becomes Back and any other side becomes FaceToFace. The offset is mirrored, the
            // target is flipped and the spot is recomputed. Example: a FaceToFace spot 10 units
            // from a target with a 40-wide box (10 < 20) switches to Back.
            if (approachAt != ApproachPosition.Front && target.DistanceTo(position) < target.InteractionBox.Width / 2f && target is PlayerCharacter)
            {
                approachAt = approachAt == ApproachPosition.FaceToFace ? ApproachPosition.Back : ApproachPosition.FaceToFace;
                offset *= -1;
                target.FlipHorizontally();
                position = source.GetCurrentApproachPosition(target, approachAt);
            }
        }

        // If he's already close to the target position, don't move.
        if (source.DistanceTo(position) <= 2f)
        {
            source?.FaceTo(target);
            return;
        }

        target.StopMoving();
        // The offset is added only after the 2-unit check, so the offset never affects whether the
        // mover stays put.
        position += offset;

        // Only the earth plane clamps the spot to the walk area and its colliders; other planes
        // use it as it is.
        if (source.WalkArea != null && source.Plane == Plane.Earth)
        {
            position = source.WalkArea.Clamp(position, source.ColliderBlockingLevel);
        }

        var limit = source.Plane == Plane.Astral ? MoveToLimit.AnyEnd : MoveToLimit.Default;
        // The callback turns the source toward the target once the move ends.
        source.MoveTo(position, limit, () =>
        {
            source?.FaceTo(target);
        });
    }

    public override bool IsAwaiting
    {
        get
        {
            if (source != null && source.IsMoving)
            {
                return true;
            }

            // The camera only holds the script when it has a target, that target is in the room
            // and it is not yet focused.
            if (!HasFlag(Statement.ImmediateFlag) && NWGame.Session.RoomCamera.Target != null &&
                NWGame.Session.RoomCamera.Target.IsInRoom && !NWGame.Session.RoomCamera.IsTargetFocused)
            {
                return true;
            }

            return false;
        }
    }
}
