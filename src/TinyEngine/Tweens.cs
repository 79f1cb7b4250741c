using System;
using Microsoft.Xna.Framework;

namespace TinyEngine
{
    /// <summary>
    /// The tweens of one sprite, one slot per property. Update advances each tween, copies its value
    /// to the sprite and empties the slot once the tween has stopped.
    /// </summary>
    public sealed class Tweens
    {
        private readonly Sprite owner;

        /// <summary>Initializes a new instance of the <see cref="Tweens"/> class.</summary>
        /// <param name="owner">The sprite the tween values are applied to.</param>
        public Tweens(Sprite owner)
        {
            this.owner = owner ?? throw new ArgumentNullException(nameof(owner));
        }

        /// <summary>Gets or sets the tween of the sprite's Color.</summary>
        public ColorTween ColorTween { get; set; }

        /// <summary>Gets or sets the tween of the sprite's Position.</summary>
        public Vector2Tween PositionTween { get; set; }

        /// <summary>Gets or sets the tween of the sprite's PositionX.</summary>
        public FloatTween PositionXTween { get; set; }

        /// <summary>Gets or sets the tween of the sprite's PositionY.</summary>
        public FloatTween PositionYTween { get; set; }

        /// <summary>Gets or sets the tween of the sprite's Rotation (radians).</summary>
        public FloatTween RotationTween { get; set; }

        /// <summary>Gets or sets the tween of the sprite's Scale.</summary>
        public Vector2Tween ScaleTween { get; set; }

        public bool HasColorTween => ColorTween != null;

        public bool HasPositionTween => PositionTween != null;

        public bool HasPositionXTween => PositionXTween != null;

        public bool HasPositionYTween => PositionYTween != null;

        public bool HasRotationTween => RotationTween != null;

        public bool HasScaleTween => ScaleTween != null;

        /// <summary>Gets a value indicating whether a position tween is set.</summary>
        public bool IsMoving => HasPositionTween || HasPositionXTween || HasPositionYTween;

        /// <summary>Removes every tween; the sprite keeps its current values.</summary>
        public void Clear()
        {
            ColorTween = null;
            PositionTween = null;
            PositionXTween = null;
            PositionYTween = null;
            RotationTween = null;
            ScaleTween = null;
        }

        /// <summary>Advances the tweens and applies their values to the sprite.</summary>
        public void Update(GameTime gameTime)
        {
            // A slot is emptied only if it still holds the tween that stopped, since the tween's
            // callback may have put another one there.
            var color = ColorTween;
            if (color != null)
            {
                color.Update(gameTime);
                owner.Color = color.CurrentValue;
                if (!color.IsRunning && ColorTween == color) ColorTween = null;
            }

            var position = PositionTween;
            if (position != null)
            {
                position.Update(gameTime);
                owner.Position = position.CurrentValue;
                if (!position.IsRunning && PositionTween == position) PositionTween = null;
            }

            var positionX = PositionXTween;
            if (positionX != null)
            {
                positionX.Update(gameTime);
                owner.PositionX = positionX.CurrentValue;
                if (!positionX.IsRunning && PositionXTween == positionX) PositionXTween = null;
            }

            var positionY = PositionYTween;
            if (positionY != null)
            {
                positionY.Update(gameTime);
                owner.PositionY = positionY.CurrentValue;
                if (!positionY.IsRunning && PositionYTween == positionY) PositionYTween = null;
            }

            var rotation = RotationTween;
            if (rotation != null)
            {
                rotation.Update(gameTime);
                owner.Rotation = rotation.CurrentValue;
                if (!rotation.IsRunning && RotationTween == rotation) RotationTween = null;
            }

            var scale = ScaleTween;
            if (scale != null)
            {
                scale.Update(gameTime);
                owner.Scale = scale.CurrentValue;
                if (!scale.IsRunning && ScaleTween == scale) ScaleTween = null;
            }
        }
    }
}
