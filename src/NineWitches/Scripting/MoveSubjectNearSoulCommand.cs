/*
 * Walks the suggested character to just beside the soul, on the soul's side nearest it, and waits
 * while it moves; it does nothing on Earth or when no character is suggested.
 */
using Microsoft.Xna.Framework;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;
using NineWitches.Characters;

namespace NineWitches.Scripting
{
    [TinyStatement("move-subject-near-soul", CodingContext.Execution)]
    internal sealed class MoveSubjectNearSoulCommand : AwaitableCommand
    {
        internal MoveSubjectNearSoulCommand( Script script, string source, StatementArgs args ) : base( script, source, args, 0 ) { }

        protected override void OnExecute()
        {
            if (NWGame.Session.SuggestedCharacter == null || NWGame.Session.CurrentPlane == Plane.Earth)
                return;

            var soul = NWGame.Session.Soul;
            var character = NWGame.Session.SuggestedCharacter;
            // True when the character is to the right of the soul; the target is then 10 past the
            // soul's right edge, and otherwise 10 left of its left edge.
            var idealX = soul.Position.X < character.Position.X;

            soul.FaceTo( character );

            Vector2 destination = soul.BoundingBox.GetPoint( idealX ? RectanglePoint.Right : RectanglePoint.Left, idealX ? 10 : -10, 0 );

            var walkArea = NWGame.Session.Location.WalkArea;
            // Clamped with the character's blocking level, so the target stays walkable for that
            // character.
            if (walkArea != null) destination = walkArea.Clamp( destination, character.ColliderBlockingLevel );

            character.MoveTo( destination );
        }

        public override bool IsAwaiting => NWGame.Session.SuggestedCharacter != null && NWGame.Session.SuggestedCharacter.IsMoving;
    }
}
