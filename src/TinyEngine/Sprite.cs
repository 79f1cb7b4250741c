using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace TinyEngine
{
    /// <summary>Represents the basic object for the game.</summary>
    public abstract class Sprite : GameObject
    {
        #region Fields

        private SpriteEffects effects = SpriteEffects.None;
        private Vector2 pivot = Vector2.Zero;
        private RectanglePoint pivotOrigin;
        private Vector2 position = Vector2.Zero;
        private Tweens tweens;
        private List<VisualEffect> visualEffects;

        #endregion Fields

        #region Methods

        private void UpdateVisualEffects(GameTime gameTime)
        {
            if (visualEffects != null)
            {
                // The loop walks backwards so RemoveAt does not shift an entry that has not been
                // visited yet. An effect gets its final Update before it is dropped in the same
                // frame.
                for (int i = visualEffects.Count - 1; i >= 0; i--)
                {
                    visualEffects[i].Update(gameTime);

                    if (!visualEffects[i].IsRunning)
                    {
                        visualEffects.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>Draws the visual effects that belong to the given draw order.</summary>
        /// <param name="gameTime">The <see cref="GameTime"/> provided by the main game loop.</param>
        /// <param name="drawOrder">The draw order of the effects to draw.</param>
        protected void DrawVisualEffects(GameTime gameTime, VisualEffectDrawOrder drawOrder)
        {
            if (visualEffects != null)
            {
                // The loop walks forwards, so a Draw call must not add or remove effects.
                for (int i = 0; i < visualEffects.Count; i++)
                {
                    if (visualEffects[i].DrawOrder == drawOrder)
                    {
                        visualEffects[i].Draw(gameTime);
                    }
                }
            }
        }

        #endregion Methods

        #region Internal Properties

        /// <summary>Gets or sets the image assigned to the object.</summary>
        protected IImage InternalImage { get; set; }

        #endregion Internal Properties

        #region Protected Methods

        /// <summary>Occurs when the object needs to be rendered.</summary>
        /// <param name="gameTime">The <see cref="GameTime"/> provided by the main game loop.</param>
        protected override void OnDraw(GameTime gameTime)
        {
            // With no image, nothing is drawn, including visual effects.
            if (InternalImage == null)
            {
                return;
            }

            // Back effects are submitted before the image and Front effects after it, so under
            // submission-order batching they layer behind and in front.
            DrawVisualEffects(gameTime, VisualEffectDrawOrder.Back);

            // An empty SourceRect means the whole texture, and a null source rectangle tells
            // SpriteBatch to draw all of it.
            if (InternalImage.SourceRect.IsEmpty)
            {
                // Layer depth is always 0, so any layering comes from the order of draw calls.
                TinyGame.Instance.SpriteBatch.Draw(InternalImage.Texture, Position, null, OnGetDrawColor(), Rotation, Pivot, Scale, Effects, 0);
            }
            else
            {
                TinyGame.Instance.SpriteBatch.Draw(InternalImage.Texture, Position, InternalImage.SourceRect, OnGetDrawColor(), Rotation, Pivot, Scale, Effects, 0);
            }

            DrawVisualEffects(gameTime, VisualEffectDrawOrder.Front);
        }

        /// <summary>Occurs when the sprite effects changes.</summary>
        protected virtual void OnEffectsChanged() { }

        /// <summary>Occurs when the render color is being get.</summary>
        /// <returns>The color to be used on the render.</returns>
        protected virtual Color OnGetDrawColor()
        {
            // Overrides can tint the drawn image without changing Color.
            return Color;
        }

        /// <summary>Occurs when the <see cref="PivotOrigin"/> property changes.</summary>
        protected virtual void OnPivotOriginChanged() { }

        /// <summary>Occurs when the <see cref="Position"/> property changes.</summary>
        protected virtual void OnPositionChanged() { }

        /// <summary>Occurs when the scale changes.</summary>
        protected virtual void OnScaleChanged() { }

        /// <summary>Occurs when the object needs to be updated.</summary>
        /// <param name="gameTime">The <see cref="GameTime"/> provided by the main game loop.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            // The base update runs first, before any movement.
            base.OnUpdate(gameTime);

            // Inertia is applied once per update and is not scaled by elapsed time, so the
            // slow-down per second depends on the update rate. At 60 updates a second, 0.9 leaves
            // about 0.9^60 ≈ 0.0018 of the velocity after one second.
            Velocity *= Inertia;
            Velocity += Acceleration * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Position moves with the velocity already updated this frame. Starting from rest with
            // Acceleration (0, 600) and a step of 1/60 s, velocity becomes (0, 10) and position
            // moves by about 0.167.
            Position += Velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

            RotationSpeed *= RotationInertia;
            Rotation += RotationSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Tweens run after the physics step, so a tween that writes Position or Rotation has
            // the last word this frame.
            tweens?.Update(gameTime);

            UpdateVisualEffects(gameTime);
        }

        #endregion Protected Methods

        #region Public Properties

        /// <summary>Gets the default color this object uses if none is set.</summary>
        public static Color DefaultColor { get; } = Color.White;

        /// <summary>Gets or sets the velocity of the object as it is affected by gravity.</summary>
        public Vector2 Acceleration { get; set; }

        /// <summary>Gets a <see cref="RectangleF"/> representing the bounding box of the sprite.</summary>
        public RectangleF BoundingBox
        {
            get
            {
                // An object with no image, or a zero-sized one, has an empty box. HitBox and every
                // hit test that falls back to it inherit that.
                if (!IsEmpty)
                {
                    // The box is placed so the pivot lands on Position, and it ignores Rotation.
                    // Position (100, 50), pivot (16, 32), scale 2 and a 32 by 32 image give (68,
                    // -14, 64, 64).
                    return new RectangleF(
                        PositionX + (-Pivot.X * ScaleX),
                        PositionY + (-Pivot.Y * ScaleY),
                        Width * ScaleX,
                        Height * ScaleY);
                }

                return RectangleF.Empty;
            }
        }

        /// <summary>Gets or sets the degrees of the object.</summary>
        public float Degrees
        {
            // Both directions go through NormalizeAngle, so reading Degrees may not return the
            // value that was set, even though Rotation itself is never normalized.
            get => GameHelper.NormalizeAngle(MathHelper.ToDegrees(Rotation));
            set => Rotation = MathHelper.ToRadians(GameHelper.NormalizeAngle(value));
        }

        /// <summary>Gets or sets the current drawing effects.</summary>
        public SpriteEffects Effects
        {
            get => effects;
            set
            {
                if (value != effects)
                {
                    effects = value;
                    OnEffectsChanged();
                }
            }
        }

        /// <summary>Gets the height of the image.</summary>
        public virtual int Height
        {
            get
            {
                if (InternalImage == null)
                {
                    return 0;
                }

                // The visible height is the SourceRect height when one is set, otherwise the whole
                // texture height.
                if (InternalImage.SourceRect.IsEmpty)
                {
                    return InternalImage.Texture.Height;
                }

                return InternalImage.SourceRect.Height;
            }
        }

        /// <summary>Gets or sets the area of the object to be used as collision detection.</summary>
        public Rectangle HitArea { get; set; }

        /// <summary>Gets a <see cref="RectangleF"/> representing the collision area of the sprite.</summary>
        public RectangleF HitBox
        {
            get
            {
                // A non-empty HitArea is taken in image pixels relative to the top-left corner and
                // scaled. An empty one falls back to the full BoundingBox.
                if (!HitArea.IsEmpty)
                {
                    return GetRelativeBox((RectangleF)HitArea);
                }

                return BoundingBox;
            }
        }

        /// <summary>Gets a value indicating if the image is empty or not.</summary>
        public virtual bool IsEmpty { get => InternalImage == null || (Width == 0 && Height == 0); }

        /// <summary>Gets a value indicating if the object has any tween.</summary>
        public bool IsTweening
        {
            get
            {
                if (tweens == null)
                {
                    return false;
                }

                // Only these six tween kinds count, and reading this never creates the tween
                // manager.
                return tweens.HasColorTween || tweens.HasPositionTween || tweens.HasPositionXTween || tweens.HasPositionYTween || tweens.HasRotationTween || tweens.HasScaleTween;
            }
        }

        /// <summary>Gets the offset of the <see cref="PivotOrigin"/> position.</summary>
        public Vector2 Pivot
        {
            get
            {
                switch (PivotOrigin)
                {
                    // Width and Height are ints, so halving truncates: a 15 by 9 image gives a
                    // Middle pivot of (7, 4), not (7.5, 4.5). The pivot is recomputed on every
                    // read so it follows image changes, and an unmatched PivotOrigin keeps
                    // whatever the field last held.
                    case RectanglePoint.Bottom: pivot.X = Width / 2; pivot.Y = Height; break;
                    case RectanglePoint.LeftBottom: pivot.X = 0; pivot.Y = Height; break;
                    case RectanglePoint.RightBottom: pivot.X = Width; pivot.Y = Height; break;
                    case RectanglePoint.Left: pivot.X = 0; pivot.Y = Height / 2; break;
                    case RectanglePoint.Middle: pivot.X = Width / 2; pivot.Y = Height / 2; break;
                    case RectanglePoint.Right: pivot.X = Width; pivot.Y = Height / 2; break;
                    case RectanglePoint.Top: pivot.X = Width / 2; pivot.Y = 0; break;
                    case RectanglePoint.LeftTop: pivot.X = 0; pivot.Y = 0; break;
                    case RectanglePoint.RightTop: pivot.X = Width; pivot.Y = 0; break;
                }

                return pivot;
            }
        }

        /// <summary>The point from where the object is drew and rotated.</summary>
        public RectanglePoint PivotOrigin
        {
            get => pivotOrigin;
            set
            {
                if (value != pivotOrigin)
                {
                    pivotOrigin = value;
                    OnPivotOriginChanged();
                }
            }
        }

        /// <summary>The position of the object.</summary>
        public Vector2 Position
        {
            get => position;
            set
            {
                // Each changed axis raises OnPositionChanged through its own setter, and then it
                // is raised once more here, so one assignment can fire the event up to three
                // times.
                if (value != Position)
                {
                    PositionX = value.X;
                    PositionY = value.Y;
                    OnPositionChanged();
                }
            }
        }

        /// <summary>The X position of the object.</summary>
        public float PositionX
        {
            get => position.X;
            set
            {
                if (position.X != value)
                {
                    // The stored value passes through ClampToFloatingPointPrecision, so reading it
                    // back may not equal what was set. The change check above uses the raw value.
                    position.X = TinyGame.Instance.ClampToFloatingPointPrecision(value);
                    OnPositionChanged();
                }
            }
        }

        /// <summary>The Y position of the object.</summary>
        public float PositionY
        {
            get => position.Y;
            set
            {
                if (position.Y != value)
                {
                    position.Y = TinyGame.Instance.ClampToFloatingPointPrecision(value);
                    OnPositionChanged();
                }
            }
        }

        /// <summary>Gets or sets the rotation in radians of the object.</summary>
        public float Rotation { get; set; }

        /// <summary>The current speed of rotation. This value is added to <see cref="Rotation"/>.</summary>
        public float RotationSpeed { get; set; }

        /// <summary>The scale of the object.</summary>
        private Vector2 scale = Vector2.One;

        public Vector2 Scale
        {
            get => scale;
            set
            {
                // As with Position, a single assignment can raise OnScaleChanged up to three
                // times.
                if (value != Scale)
                {
                    ScaleX = value.X;
                    ScaleY = value.Y;
                    OnScaleChanged();
                }
            }
        }

        /// <summary>The X scale of the object.</summary>
        public float ScaleX
        {
            get => scale.X;
            set
            {
                if (value != scale.X)
                {
                    // Clamping to the range [0, value] turns negative scales into 0 and sets no
                    // upper limit.
                    scale.X = MathHelper.Clamp(value, 0, value);
                    OnScaleChanged();
                }
            }
        }

        /// <summary>The Y scale of the object.</summary>
        public float ScaleY
        {
            get => scale.Y;
            set
            {
                if (value != scale.Y)
                {
                    scale.Y = MathHelper.Clamp(value, 0, value);
                    OnScaleChanged();
                }
            }
        }

        /// <summary>Gets an instance of the <see cref="Tween"/> manager object.</summary>
        public Tweens Tweens
        {
            get
            {
                if (tweens == null)
                {
                    // We delay the creation of the tween manager so we don't loose
                    // performance for objects that don't use tweens.
                    tweens = new Tweens(this);
                }
                return tweens;

            }
        }

        /// <summary>The current velocity of the object.</summary>
        public Vector2 Velocity { get; set; }

        /// <summary>Gets the number of visual effects assigned to this object.</summary>
        public int VisualEffectsCount
        {
            get
            {
                if (visualEffects != null)
                {
                    return visualEffects.Count;
                }
                return 0;
            }
        }

        /// <summary>Gets the width of the image.</summary>
        public virtual int Width
        {
            get
            {
                if (InternalImage == null)
                {
                    return 0;
                }

                // The visible width is the SourceRect width when one is set, otherwise the whole
                // texture width.
                if (InternalImage.SourceRect.IsEmpty)
                {
                    return InternalImage.Texture.Width;
                }

                return InternalImage.SourceRect.Width;
            }
        }

        /// <summary>The color to be applied when this object is drew.</summary>
        public Color Color { get; set; } = DefaultColor;

        /// <summary>Gets or sets a value between <b>0</b> and <b>1</b> that represents the velocity slow down.</summary>
        /// <remarks>Default value is <b>1</b>.</remarks>
        public float Inertia { get; set; } = 1f;

        /// <summary>Gets or sets a value between <b>0</b> and <b>1</b> that represents the rotation speed slow down.</summary>
        /// <remarks>Default value is <b>1</b>.</remarks>
        public float RotationInertia { get; set; } = 1f;

        #endregion Public Properties

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="Sprite"/> class.</summary>
        protected Sprite() { }

        #endregion Constructors

        #region Public Methods

        /// <summary>Adds a visual effect to the sprite.</summary>
        /// <param name="visualEffect">The effect to be applied to the sprite.</param>
        public void AddVisualEffect(VisualEffect visualEffect)
        {
            if (visualEffects == null)
            {
                // We delay the creation of the list so we don't loose
                // performance for objects that don't use visual effects.
                visualEffects = new List<VisualEffect>();
            }

            // Adding an effect that is already in the list does nothing, so an effect can appear
            // at most once.
            if (!visualEffects.Contains(visualEffect))
            {
                visualEffects.Add(visualEffect);
            }
        }

        /// <summary>Removes all visual effects assigned to this sprite.</summary>
        public void ClearVisualEffects()
        {
            // Unlike the remove methods, this does not call Stop on the effects.
            visualEffects?.Clear();
        }

        /// <summary>Calculates a distance between two points.</summary>
        /// <param name="position">The position to use to determine the distance.</param>
        /// <returns>The distance.</returns>
        public float DistanceTo(Vector2 position)
        {
            return Vector2.Distance(Position, position);
        }

        /// <summary>Calculates a distance between this sprite and another.</summary>
        /// <param name="target">The target to use to determine the distance.</param>
        /// <returns>The distance.</returns>
        public float DistanceTo(Sprite target)
        {
            // A null target throws instead of returning a distance.
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            return Vector2.Distance(Position, target.Position);
        }

        /// <summary>Returns a relative <see cref="RectangleF"/> to the <see cref="BoundingBox"/> with an extra offset.</summary>
        /// <param name="bounds">The relative bounds value.</param>
        /// <returns>A new instance of <see cref="RectangleF"/>.</returns>
        public RectangleF GetRelativeBox(RectangleF bounds)
        {
            return GetRelativeBox(bounds, 0, 0);
        }

        /// <summary>Returns a relative <see cref="RectangleF"/> to the <see cref="BoundingBox"/> with an extra offset.</summary>
        /// <param name="bounds">The relative bounds value.</param>
        /// <param name="inflateX">The extra X offset.</param>
        /// <param name="inflateY">The extra Y offset.</param>
        /// <returns>A new instance of <see cref="RectangleF"/>.</returns>
        public RectangleF GetRelativeBox(RectangleF bounds, float inflateX, float inflateY)
        {
            // An empty input returns an empty box, and the inflate values are ignored in that
            // case.
            if (bounds.IsEmpty)
            {
                return RectangleF.Empty;
            }

            // We make a copy here because we need to flip the
            // values after this call, so BoundingBox instance
            // stays untouved.
            var copy = BoundingBox;
            // This is the top-left corner of the current BoundingBox, and all relative offsets
            // start from it.
            var box = copy.GetPoint(RectanglePoint.LeftTop);

            // Bounds are in unscaled image pixels measured from the box's top-left corner. With
            // top-left (68, -14), bounds (4, 4, 8, 8), scale 2 and inflate 1, the result is (75,
            // -7, 18, 18).
            var box2 = new RectangleF(
                box.X + (bounds.X * ScaleX) - inflateX,
                box.Y + (bounds.Y * ScaleY) - inflateY,
                (bounds.Width * ScaleX) + (inflateX * 2),
                (bounds.Height * ScaleY) + (inflateY * 2));

            if (Effects != SpriteEffects.None)
            {
                if (Effects.HasFlag(SpriteEffects.FlipHorizontally))
                {
                    box2.X = copy.Left + (copy.Right - box2.Right);
                }

                if (Effects.HasFlag(SpriteEffects.FlipVertically))
                {
                    box2.Y = copy.Top + (copy.Bottom - box2.Bottom);
                }
            }

            return box2;
        }

        /// <summary>Converts a point in object space into game space coordinate.</summary>
        /// <param name="x">The x-component of the source position in local space.</param>
        /// <param name="y">The y-component of the source position in local space.</param>
        /// <returns>A <see cref="Vector2"/> containing the transformed position in game space.</returns>
        public Vector2 GetRelativePoint(float x, float y)
        {
            return GetRelativePoint(new Vector2(x, y));
        }

        /// <summary>Converts a point in object space into game space coordinate.</summary>
        /// <param name="position">The source position in local space.</param>
        /// <returns>A <see cref="Vector2"/> containing the transformed position in game space.</returns>
        public Vector2 GetRelativePoint(Vector2 position)
        {
            return GetRelativePoint(position, 0, 0);
        }

        /// <summary>Converts a point in object space into game space coordinate.</summary>
        /// <param name="position">The source position in local space.</param>
        /// <param name="offset">An extra offset.</param>
        /// <returns>A <see cref="Vector2"/> containing the transformed position in game space.</returns>
        public Vector2 GetRelativePoint(Vector2 position, Vector2 offset)
        {
            return GetRelativePoint(position, offset.X, offset.Y);
        }

        /// <summary>Converts a point in object space into game space coordinate.</summary>
        /// <param name="position">The source position in local space.</param>
        /// <param name="xOffset">An extra X offset.</param>
        /// <param name="yOffset">An extra Y offset.</param>
        /// <returns>A <see cref="Vector2"/> containing the transformed position in game space.</returns>
        public Vector2 GetRelativePoint(Vector2 position, float xOffset, float yOffset)
        {
            // The local point is added to the box corner without applying Scale.
            var copy = BoundingBox;
            if (Effects.HasFlag(SpriteEffects.FlipHorizontally))
            {
                // Flipping mirrors the local point across the box width, so local x = 0 maps to
                // the box's right edge.
                position.X = copy.Left + copy.Width - position.X;
            }
            else
            {
                position.X = position.X + copy.Left;
            }

            if (Effects.HasFlag(SpriteEffects.FlipVertically))
            {
                // Flipping mirrors the local point across the box height, so local y = 0 maps to
                // the box's bottom edge.
                position.Y = copy.Top + copy.Height - position.Y;
            }
            else
            {
                position.Y = position.Y + copy.Top;
            }

            position.X += xOffset;
            position.Y += yOffset;

            return position;
        }

        /// <summary>Determines if this object is colliding with a point.</summary>
        /// <param name="point">The point.</param>
        /// <returns><b>True</b> if collides with the supplied point, <b>false</b> otherwise.</returns>
        public bool HitTest(Vector2 point)
        {
            return HitBox.Contains(point.X, point.Y);
        }

        /// <summary>Determines if this object is colliding with another object.</summary>
        /// <param name="sprite">The sprite to be used to check if it is colliding.</param>
        /// <returns><b>True</b> if collides, <b>false</b> otherwise.</returns>
        public bool HitTest(Sprite sprite)
        {
            if (sprite == null)
            {
                throw new ArgumentNullException(nameof(sprite));
            }

            // Both sides use HitBox, so HitArea applies to each. Rotation is ignored.
            return HitBox.Intersects(sprite.HitBox);
        }

        /// <summary>Determines if the bounds intersects with the sprite collision bounds.</summary>
        /// <param name="bounds">The bounds.</param>
        public bool HitTest(RectangleF bounds)
        {
            return HitBox.Intersects(bounds);
        }

        /// <summary>Determines if the bounds intersects with the sprite bounds.</summary>
        /// <param name="target">The target to check.</param>
        /// <returns><b>True</b> if it intersects with <see cref="BoundingBox"/>, <b>false</b> otherwise.</returns>
        /// <remarks>This method does not regard the <see cref="Rotation"/> property.</remarks>
        public bool Intersects(Sprite target)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            // This compares full image bounds and ignores HitArea, so it can report true where
            // HitTest reports false.
            return BoundingBox.Intersects(target.BoundingBox);
        }

        /// <summary>Removes a specific visual effect.</summary>
        /// <param name="visualEffect">The effect to be removed.</param>
        /// <returns><b>True</b> if succeed to remove, <b>false</b> otherwise.</returns>
        public bool RemoveVisualEffect(VisualEffect visualEffect)
        {
            if (visualEffects == null)
            {
                return false;
            }

            // Stop is called even when the effect is not in the list. A null argument skips Stop
            // and is still passed to Remove.
            visualEffect?.Stop();
            return visualEffects.Remove(visualEffect);
        }

        /// <summary>Removes the last added visual effect of the specific type.</summary>
        /// <typeparam name="T">The type of the visual effect.</typeparam>
        /// <returns><b>True</b> if it does remove any, <b>false</b> otherwise.</returns>
        public bool RemoveVisualEffects<T>() where T : VisualEffect
        {
            if (visualEffects == null)
            {
                return false;
            }

            // The search starts from the end, so the most recently added effect of type T is
            // removed, and only that one.
            for (int i = visualEffects.Count - 1; i >= 0; i--)
            {
                if (visualEffects[i] is T)
                {
                    // The effect is stopped before it leaves the list, so it ends in a stopped
                    // state.
                    visualEffects[i].Stop();
                    visualEffects.RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

        #endregion Public Methods
    }
}
