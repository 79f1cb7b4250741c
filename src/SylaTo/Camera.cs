using System;
using Microsoft.Xna.Framework;
using TinyEngine;

namespace SylaTo
{
    /// <summary>
    /// A 2D camera over an area (a room, or the screen for the UI). Position is the centre of the
    /// view and never lets the view leave the area; a target thing can be followed.
    /// </summary>
    public sealed class Camera
    {
        private readonly int width;
        private readonly int height;
        private RectangleF area;
        private Vector2 position;
        private readonly Vector2Tween shakeTween = new Vector2Tween();
        private Vector2 startPosition;

        /// <summary>
        /// Initializes a camera whose view has the base size of the game viewport.
        /// </summary>
        public Camera()
        {
        }

        /// <summary>
        /// Initializes a camera with a view of the given size over an area of the same size.
        /// </summary>
        public Camera(int width, int height)
        {
            this.width = width;
            this.height = height;
            Setup(width, height, new Vector2(width / 2f, height / 2f));
        }

        /// <summary>
        /// Gets the visible part of the area, in area coordinates.
        /// </summary>
        public RectangleF BoundingBox => new RectangleF(Offset.X, Offset.Y, ViewWidth, ViewHeight);

        /// <summary>
        /// Gets or sets the share of the distance to the target covered on each update; 1 keeps
        /// the target centred at once.
        /// </summary>
        public float FollowSpeedFactor { get; set; } = 0.1f;

        /// <summary>
        /// Gets a value indicating whether the camera has reached the target it follows.
        /// </summary>
        public bool IsTargetFocused => Target != null && Vector2.Distance(position, Clamp(Target.Position)) < 1f;

        /// <summary>
        /// Gets the top-left corner of the view in area coordinates, in whole pixels.
        /// </summary>
        public Vector2 Offset
        {
            get
            {
                var offset = position - new Vector2(ViewWidth / 2f, ViewHeight / 2f);
                return new Vector2((float)Math.Round(offset.X), (float)Math.Round(offset.Y));
            }
        }

        /// <summary>
        /// Gets or sets the centre of the view; it is kept inside the area.
        /// </summary>
        public Vector2 Position
        {
            get => position;
            set => position = Clamp(value);
        }

        /// <summary>
        /// Gets or sets the thing the camera follows, or null to stay still.
        /// </summary>
        public Thing Target { get; set; }

        private int ViewHeight => height > 0 ? height : TinyGame.Instance.ViewportAdapter.BaseHeight;

        private int ViewWidth => width > 0 ? width : TinyGame.Instance.ViewportAdapter.BaseWidth;

        /// <summary>
        /// Centres the view on the target at once.
        /// </summary>
        public void FocusTarget()
        {
            if (Target != null)
            {
                Position = Target.Position;
            }
        }

        /// <summary>
        /// Gets the matrix that maps area coordinates to the render target, shake and screen
        /// scaling included.
        /// </summary>
        public Matrix GetTransformationMatrix()
        {
            var offset = Offset;
            if (shakeTween.IsRunning)
            {
                offset += shakeTween.CurrentValue;
            }

            return Matrix.CreateTranslation(-offset.X, -offset.Y, 0f) * TinyGame.Instance.ViewportAdapter.GetTransformationMatrix();
        }

        /// <summary>
        /// Keeps the view inside the area after the screen has changed.
        /// </summary>
        public void Invalidate()
        {
            position = Clamp(position);
        }

        /// <summary>
        /// Stops any shake and moves the view back to the position given to <see cref="Setup"/>.
        /// </summary>
        public void Reset()
        {
            shakeTween.Stop();
            Position = startPosition;
        }

        /// <summary>
        /// Sets the area the camera moves over and places the view at the given centre.
        /// </summary>
        public void Setup(int areaWidth, int areaHeight, Vector2 start)
        {
            area = new RectangleF(0, 0, areaWidth, areaHeight);
            startPosition = start;
            Position = start;
        }

        /// <summary>
        /// Shakes the view back and forth between magnitude and -magnitude, count times, each
        /// swing lasting duration milliseconds.
        /// </summary>
        public void Shake(TweenStyle style, Vector2 magnitude, int duration, int count)
        {
            if (count > 0)
            {
                shakeTween.Start(style, magnitude, -magnitude, duration, count - 1);
            }
        }

        /// <summary>
        /// Moves toward the target, if any, and advances the shake.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            shakeTween.Update(gameTime);

            if (Target != null)
            {
                var destination = Clamp(Target.Position);
                position = Vector2.Distance(position, destination) < 0.5f ? destination : Vector2.Lerp(position, destination, FollowSpeedFactor);
            }
        }

        /// <summary>
        /// An area smaller than the view is centred; an empty area (before Setup) sets no limit.
        /// </summary>
        private Vector2 Clamp(Vector2 value)
        {
            if (area.IsEmpty)
            {
                return value;
            }

            float halfWidth = ViewWidth / 2f;
            float halfHeight = ViewHeight / 2f;
            value.X = area.Width <= ViewWidth ? area.Center.X : MathHelper.Clamp(value.X, halfWidth, area.Width - halfWidth);
            value.Y = area.Height <= ViewHeight ? area.Center.Y : MathHelper.Clamp(value.Y, halfHeight, area.Height - halfHeight);
            return value;
        }
    }
}
