/*
 * Stops the character's movement on entry, then completes the state on the first update where the
 * character no longer reports acting. The state's only capability is waiting for completion.
 */
using Microsoft.Xna.Framework;

namespace NineWitches
{
    /// <summary>
    /// Represents a character acts out.
    /// </summary>
    internal sealed class CharacterActingState : CharacterState
    {
        internal CharacterActingState(Character character) : base(character, CharacterStateCapabilities.WaitForCompletion)
        {
        }

        protected override void OnEnter()
        {
            this.Character.StopMoving();
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            if (!this.Character.IsActing)
            {
                this.Done();
            }
        }
    }
}
