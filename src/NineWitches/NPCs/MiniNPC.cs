/*
 * A small non-interactive character with only stand and move animations. When AllowRandomWalk is
 * set, it wanders inside its walk area and pauses for a random 4000 to 9000 between moves.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.NPCs {
    [TinyEntity]
    public sealed class MiniNPC : Character {
        private int moveCooldown;

        public MiniNPC(string name)
            : base(name) {
            AllowInteraction = false;
            MovementStyle = MovementStyle.None;
            ShadowSize = 3;
            SpeechBubbleOffset = new Vector2(0, -8);
            UseTerrainSounds = false;

            Animations.Add(AnimationNames.Stand, "Stand01");
            Animations.Add(AnimationNames.Move).Frames.AddSequence(AnimationNames.Move, 130, 1, 2, "00");
        }

        [TinyProperty(CodingContext.Any)]
        public bool AllowRandomWalk { get; set; }

        protected override void OnUpdate(GameTime gameTime) {
            base.OnUpdate(gameTime);

            if (AllowRandomWalk && !IsMoving && WalkArea != null) {
                // The cooldown is set when a move starts but counts down only while the character
                // is standing still, so each pause is measured from arrival.
                if (moveCooldown > 0) {
                    moveCooldown -= gameTime.ElapsedGameTime.Milliseconds;
                    return;
                }

                MoveRandomlyWithinWalkArea();
                moveCooldown = GameHelper.RandomNext(4000, 9000);
            }
        }
    }
}
