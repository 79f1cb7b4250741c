/*
 * Takes a soul through two timed phases. Entering shows the hereafter light at the soul's X
 * position. After 1500 ms of updates, the soul stops, plays its hereafter animation and rises for
 * 3000 ms, then the state completes. Exiting hides the light and unparents the character.
 */
using Microsoft.Xna.Framework;

namespace NineWitches
{
    /// <summary>
    /// Represents the state when the character has been abducted by the hereafter.
    /// </summary>
    internal sealed class SoulHereafterState : CharacterState
    {
        internal SoulHereafterState(Characters.Soul soul) : base(soul, CharacterStateCapabilities.WaitForCompletion)
        {
        }

        private void AbductSoul()
        {
            // Animate (move the character upwards).
            this.ascendDuration = 3000;
            this.Character.StopMoving();
            this.Character.PlayAnimation(AnimationNames.Hereafter);
            // Tweens PositionY to -10 with cubic ease-in over the same 3000 ms that the update
            // countdown uses.
            this.Character.Tweens.PositionYTween = TinyEngine.FloatTween.StartNew(TinyEngine.TweenStyle.CubicEaseIn, this.Character.PositionY, -10, this.ascendDuration);
        }

        protected override void OnEnter()
        {
            this.lightDuration = 1500;
            NWGame.Session.Environment.HereafterLight.Show((int)this.Character.PositionX);
        }

        protected override void OnExit()
        {
            NWGame.Session.Environment.HereafterLight.Hide();
            this.Character.Unparent();
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            // The phases run in order: the ascent countdown runs only after the light countdown
            // has reached zero.
            if (this.lightDuration > 0)
            {
                // Light up.
                this.lightDuration -= gameTime.ElapsedGameTime.Milliseconds;
                if (this.lightDuration <= 0)
                {
                    this.AbductSoul();
                }
            }
            else if (this.ascendDuration > 0)
            {
                // Ascend into the sky.
                this.ascendDuration -= gameTime.ElapsedGameTime.Milliseconds;
                if (this.ascendDuration <= 0)
                {
                    this.Done();
                }
            }
        }

        private int ascendDuration;
        private int lightDuration;
    }
}
