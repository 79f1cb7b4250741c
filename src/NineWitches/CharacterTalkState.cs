namespace NineWitches
{
    /// <summary>
    /// Represents the state when the character is talking.
    /// </summary>
    internal sealed class CharacterTalkState : CharacterState
    {
        // ------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="CharacterTalkState"/> class.
        /// </summary>
        /// <param name="character">The character.</param>
        internal CharacterTalkState(Character character) : base(character, CharacterStateCapabilities.CanMove | CharacterStateCapabilities.CanTakeDamage | CharacterStateCapabilities.CanRenderArms)
        {
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Called after the game state has been entered.
        /// </summary>
        protected override void OnEnter()
        {
            this.Character.StopMoving();
            // A blank custom talk name falls back to the default talk animation, which is played
            // only if present.
            var animation = string.IsNullOrWhiteSpace(this.Character.TalkAnimationName) ? AnimationNames.Talk : this.Character.TalkAnimationName;
            if (this.Character.Animations.Contains(animation))
            {
                this.Character.PlayAnimation(animation);
            }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Gets a value indicating whether the character can draw arms.
        /// </summary>
        public override bool CanDrawArms
        {
            // Arms are hidden while a custom talk animation plays, matching the rule in the stand
            // state.
            get { return base.CanDrawArms && string.IsNullOrWhiteSpace(this.Character.TalkAnimationName); }
        }
    }
}
