using Microsoft.Xna.Framework;

namespace NineWitches.Characters
{
    /// <summary>
    /// Represents the state when Akiro's pistol has jammed and he stops to clear it before he can shoot again.
    /// </summary>
    internal sealed class AkiroJammedPistolState : CharacterState
    {
        /// <summary>
        /// Milliseconds that clearing the jam takes.
        /// </summary>
        internal const int ClearingDuration = 1000;

        internal AkiroJammedPistolState(Akiro akiro) : base(akiro, CharacterStateCapabilities.CanTakeDamage | CharacterStateCapabilities.CanRenderArms | CharacterStateCapabilities.WaitForCompletion)
        {
        }

        protected override void OnEnter()
        {
            this.Character.StopMoving();
            if (this.Character.Animations.Contains(AnimationNames.Stand))
            {
                this.Character.PlayAnimation(AnimationNames.Stand);
            }

            this.interval = ClearingDuration;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            this.interval -= gameTime.ElapsedGameTime.Milliseconds;
            if (this.interval <= 0)
            {
                this.Done();
            }
        }

        private int interval;
    }
}
