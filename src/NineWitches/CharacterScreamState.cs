/*
 * Makes the character stand still and scream. The Scream animation plays once, if the character
 * has one, and the avatar scream sound plays; the state completes once both are over. Because it
 * waits for completion, ChangeState refuses other states meanwhile, while death still enters it
 * directly.
 */
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches
{
    /// <summary>
    /// Represents the state when the character stands still and screams.
    /// </summary>
    internal sealed class CharacterScreamState : CharacterState
    {
        internal CharacterScreamState(PlayerCharacter character) : base(character, CharacterStateCapabilities.WaitForCompletion)
        {
        }

        protected override void OnEnter()
        {
            this.Character.StopMoving();
            // Zero when there is no Scream animation, so only the sound then decides when the
            // state ends.
            this.duration = 0;
            if (this.Character.Animations.Contains(AnimationNames.Scream))
            {
                this.Character.PlayAnimation(AnimationNames.Scream, false);
                this.duration = this.Character.CurrentAnimation.Duration;
            }

            this.scream = this.Character.PlaySoundCue(SoundCueName.AvatarScream);
        }

        protected override void OnExit()
        {
            this.scream = null;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            if (this.duration > 0)
            {
                // Counts down in whole milliseconds per frame and may drop below zero.
                this.duration -= gameTime.ElapsedGameTime.Milliseconds;
            }

            // The scream lasts as long as the longer of its animation and its sound.
            if (this.duration <= 0 && (this.scream == null || !this.scream.IsPlaying))
            {
                this.Done();
            }
        }

        private int duration;
        private SoundCueInstance scream;
    }
}
