using Microsoft.Xna.Framework;
using NineWitches.VisualEffects;

namespace NineWitches
{
    /// <summary>
    /// Represents the state when the character is evading incoming attacks.
    /// </summary>
    internal sealed class CharacterDodgeState : CharacterState
    {
        // ------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="CharacterDodgeState"/> class.
        /// </summary>
        /// <param name="character">The character.</param>
        internal CharacterDodgeState(Character character) : base(character, CharacterStateCapabilities.CanTakeDamage)
        {
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Called after the game state has been entered.
        /// </summary>
        protected override void OnEnter()
        {
            this.Character.StopMoving();
            if (this.Character.Animations.Contains(AnimationNames.Dodge))
            {
                this.Character.PlayAnimation(AnimationNames.Dodge, false);
                // The dodge speed scales the normal movement velocity in Direction; a zero X
                // direction faces the character left.
                this.Character.Velocity = this.Character.CalculateVelocity(this.Direction) * this.Character.DodgeSpeedFactor;
                if (this.Direction.X > 0)
                {
                    this.Character.FaceRight();
                }
                else
                {
                    this.Character.FaceLeft();
                }

                // The dust effect is tied to the character and added to its visual effects only
                // when a dodge animation exists.
                this.dodgeEffect.Start(this.Character);
                this.Character.AddVisualEffect(this.dodgeEffect);
            }

            // The state lasts about 330 ms whether or not an animation was played, then completes
            // on the next update.
            this.interval = 330;
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Called when the game state is updating.
        /// </summary>
        /// <param name="gameTime">The <see cref="GameTime"/> object.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            if (this.interval > 0)
            {
                this.interval -= gameTime.ElapsedGameTime.Milliseconds;
            }
            else
            {
                this.Done();
            }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Gets or sets the dodging direction.
        /// </summary>
        public Vector2 Direction { get; set; }
    
        private int interval;
        private readonly DodgeDustEffect dodgeEffect = new DodgeDustEffect();
    }
}
