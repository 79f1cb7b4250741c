using Microsoft.Xna.Framework;
using System;

namespace NineWitches
{
    /// <summary>
    /// Represents the state when the character has been dead.
    /// </summary>
    internal sealed class CharacterDeathState : CharacterState
    {
        // ------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="CharacterDeathState"/> class.
        /// </summary>
        /// <param name="character">The character.</param>
        internal CharacterDeathState(Character character) : base(character, CharacterStateCapabilities.WaitForCompletion)
        {
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Called after the game state has been entered.
        /// </summary>
        protected override void OnEnter()
        {
            this.Character.StopMoving();
            // Characters without a death animation get a zero duration and so never play the fall
            // sound or drop.
            if (this.Character.Animations.Contains(AnimationNames.Death))
            {
                this.Character.PlayAnimation(AnimationNames.Death, false);
                this.duration = this.Character.CurrentAnimation.Duration;
                // The last frame's duration is left out so the fall sound and drop happen as the
                // final pose appears, e.g. 4 frames of 200 ms give 600 ms.
                this.duration -= this.Character.CurrentAnimation.Frames[this.Character.CurrentAnimation.Frames.Count - 1].Duration;
            }
            else
            {
                this.duration = 0;
            }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Called when the game state is updating.
        /// </summary>
        /// <param name="gameTime">The <see cref="GameTime"/> object.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            if (this.duration > 0)
            {
                this.duration -= gameTime.ElapsedGameTime.Milliseconds;
                if (this.duration <= 0)
                {
                    this.Character.PlaySoundCue(SoundCueName.BodyFallAverage);
                    // Abs is used so that the body always moves down, whatever the sign of the
                    // configured offset.
                    this.Character.PositionY += Math.Abs(this.Character.DeathDepthOffset);
                }
            }

            // The state ends only when the character comes back to life, not when the animation
            // finishes.
            if (!this.Character.IsDead)
            {
                this.Done();
            }
        }

        private int duration;
    }
}
