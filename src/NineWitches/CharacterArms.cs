using Microsoft.Xna.Framework;
using System;
using System.Globalization;
using TinyEngine;

namespace NineWitches
{
    /// <summary>
    /// Represents the character's arms.
    /// </summary>
    internal sealed class CharacterArms
    {
        // ------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="CharacterArms"/> class.
        /// </summary>
        /// <param name="character">The character whom the arms belong.</param>
        internal CharacterArms(Character character)
        {
            this.Character = character;

            // Create animations.
            var animations = Enum.GetNames(typeof(ArmAnimation));
            // An empty animation is registered for every ArmAnimation value, so lookups by name
            // find an entry even before any frames are added.
            for (int i = 0; i < animations.Length; i++)
            {
                this.arms.Animations.Add(animations[i]);
            }

            // Create the animation for arms movement, to be activated during carrying something heavy.
            this.armsTween.Start(TweenStyle.QuadraticEaseInOut, Vector2.Zero, new Vector2(0, 0.4f), 400, -1);
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Adds a new animation frame to animate the character's
        /// arms.
        /// </summary>
        /// <param name="armAnimation">The arm animation type.</param>
        /// <param name="duration">The animation frame duration.</param>
        /// <param name="grip">The position of character's hands in animation frame.</param>
        internal void AddFrame(ArmAnimation armAnimation, int duration, Vector2 grip)
        {
            var animation = armAnimation.ToString();
            // A missing animation is created on demand, so AddFrame works for names registered
            // after construction too.
            var spriteAnimation = this.arms.Animations.GetAnimation(animation) ?? this.arms.Animations.Add(animation);
            // Frame names are numbered from 01 with the invariant culture, e.g. the third frame of
            // "Carry" becomes "Arms-Carry03".
            var frameName = "Arms-" + animation + (spriteAnimation.Frames.Count + 1).ToString("00", CultureInfo.InvariantCulture);
            spriteAnimation.Frames.Add(frameName, duration, grip, -1);
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Animates the character's arms via the specified animation.
        /// </summary>
        /// <param name="animation">The <see cref="ArmAnimation"/> type.</param>
        internal int Animate(ArmAnimation animation)
        {
            var animationName = animation.ToString();
            var spriteAnimation = this.arms.Animations.GetAnimation(animationName);
            if (spriteAnimation != null)
            {
                this.arms.PlayAnimation(animationName, false);
                // The full animation length is returned so callers can wait for it; 0 means no
                // animation with that name exists.
                return spriteAnimation.Duration;
            }

            return 0;
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Gets or sets the arms' atlas.
        /// </summary>
        internal Atlas Atlas
        {
            get { return this.arms.Atlas; }
            set { this.arms.Atlas = value; }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Gets a flag indicating whether the character has been animating at
        /// last frame.
        /// </summary>
        internal bool AtLastFrame
        {
            // This assumes an animation has already been played; otherwise CurrentAnimation may
            // not be set.
            get { return this.arms.CurrentAnimation.AtLastFrame; }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Gets the character whom the arms belong.
        /// </summary>
        internal Character Character { get; private set; }

        // ------------------------------------------------------------------
        /// <summary>
        /// Gets the current grip.
        /// </summary>
        internal Vector2 CurrentGrip
        {
            // With no frames the grip is zero; otherwise the frame's anchor plus the bob offset,
            // scaled with the character.
            get { return (this.arms.CurrentAnimation.Frames.Count == 0 ? Vector2.Zero : this.arms.CurrentAnimation.CurrentFrame.Anchor + this.armsTween.CurrentValue) * this.Character.Scale; }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Draws the character's arms.
        /// </summary>
        /// <param name="gameTime">The <see cref="GameTime"/> object.</param>
        internal void Draw(GameTime gameTime)
        {
            this.arms.Color = this.Color;
            this.arms.Effects = this.Character.Effects;
            this.arms.Scale = this.Character.Scale;
            // The arms copy the character's position every draw and then add only the vertical bob
            // on top.
            this.arms.Position = this.Character.Position;
            this.arms.PositionY += this.armsTween.CurrentValue.Y;
            this.arms.Draw(gameTime);
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Gets or sets the arms' atlas image path.
        /// </summary>
        internal String ImagePath
        {
            get { return this.arms.ImagePath; }
            set { this.arms.ImagePath = value; }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Gets or sets the color of the character arms.
        /// </summary>
        internal Color Color { get; set; } = Color.White;

        // ------------------------------------------------------------------
        /// <summary>
        /// Updates the character's arms.
        /// </summary>
        /// <param name="gameTime">The <see cref="GameTime"/> object.</param>
        internal void Update(GameTime gameTime)
        {
            this.arms.Update(gameTime);
            // The sprite and the bob tween both advance here, so arms only animate when Update is
            // called each frame.
            this.armsTween.Update(gameTime);
        }

        // Privates
        private readonly AnimatedSprite arms = new AnimatedSprite() { PivotOrigin = RectanglePoint.Bottom };
        private readonly Vector2Tween armsTween = new Vector2Tween();
    }
}
