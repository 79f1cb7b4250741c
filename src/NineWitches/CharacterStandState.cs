namespace NineWitches
{
    /// <summary>
    /// Represents the state when the character is standing.
    /// </summary>
    internal sealed class CharacterStandState : CharacterState
    {
        // ------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="CharacterStandState"/> class.
        /// </summary>
        /// <param name="character">The character.</param>
        internal CharacterStandState(Character character) : base(character, CharacterStateCapabilities.CanMove | CharacterStateCapabilities.CanTakeDamage | CharacterStateCapabilities.CanRenderArms)
        {
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Called after the game state has been entered.
        /// </summary>
        protected override void OnEnter()
        {
            // A character that is still moving keeps its movement animation; standing is only
            // forced when idle.
            if (!this.Character.IsMoving)
            {
                this.Character.StopMoving();
                // A blank custom stand name falls back to the default stand animation, which is
                // played only if present.
                var standAnimation = string.IsNullOrWhiteSpace(this.Character.StandAnimationName) ? AnimationNames.Stand : this.Character.StandAnimationName;
                if (this.Character.Animations.Contains(standAnimation))
                {
                    this.Character.PlayAnimation(standAnimation);
                }
            }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Gets a value indicating whether the character can draw arms.
        /// </summary>
        public override bool CanDrawArms
        {
            // Arms are hidden while a custom stand animation plays, since arms are drawn only over
            // the default pose.
            get { return base.CanDrawArms && string.IsNullOrWhiteSpace(this.Character.StandAnimationName); }
        }
    }
}
