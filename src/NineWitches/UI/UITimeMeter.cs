using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.UI
{
    /// <summary>
    /// A countdown shown as frames TimeMeter1 to TimeMeter8, going from the full frame down to
    /// nothing as the remaining time reaches zero.
    /// </summary>
    public sealed class UITimeMeter : UIComponent
    {
        private const int maxFrames = 8;
        private readonly ImageSprite meter = new ImageSprite { PivotOrigin = RectanglePoint.Bottom };
        private int elapsedTime;

        #region Overrides

        protected override void OnDraw(GameTime gameTime)
        {
            meter.Draw(gameTime);
        }

        protected override void OnInvalidate()
        {
            // elapsedTime counts down, so the frame is the share of time left: with Duration 1000
            // and 500 ms left, 500*8/1000 gives frame 4; under 125 ms it gives 0 and no image.
            var frame = Duration > 0 ? (elapsedTime * maxFrames) / Duration : 0;
            if (frame > 0)
                meter.Image = NWGame.UIAtlas["TimeMeter" + frame.ToString(CultureInfo.InvariantCulture)];
            else
                meter.Image = null;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            if (elapsedTime > 0)
            {
                elapsedTime -= gameTime.ElapsedGameTime.Milliseconds;
                // Clamped at zero so the frame never goes negative and IsRunning turns false.
                if (elapsedTime < 0)
                    elapsedTime = 0;
                Invalidate();
            }
        }

        #endregion Overrides

        public int Duration { get; private set; }

        /// <summary>
        /// Gets the current elapsed time.
        /// </summary>
        public int ElapsedTime => elapsedTime;

        /// <summary>
        /// Hides this instance.
        /// </summary>
        public void Hide()
        {
            elapsedTime = 0;
            Invalidate();
        }

        /// <summary>
        /// Gets a value indicating whether this instance is running.
        /// </summary>
        public bool IsRunning => elapsedTime > 0;

        public Vector2 Offset { get; private set; }

        /// <summary>
        /// Gets or sets the pivot origin of the meter.
        /// </summary>
        /// <value>The pivot origin.</value>
        public RectanglePoint PivotOrigin
        {
            get => meter.PivotOrigin;
            set => meter.PivotOrigin = value;
        }

        /// <summary>
        /// Gets or sets the position of the meter.
        /// </summary>
        /// <value>The position.</value>
        public Vector2 Position
        {
            get => meter.Position;
            // The getter returns the offset-applied position, so reading Position and setting it
            // back adds Offset twice.
            set => meter.Position = value + Offset;
        }

        /// <summary>
        /// Shows the meter for the specified duration.
        /// </summary>
        /// <param name="duration">The duration in milliseconds, greater than zero.</param>
        public void Show(int duration)
        {
            Show(duration, Vector2.Zero);
        }

        /// <summary>
        /// Shows the meter for the specified duration and with the specified position offset.
        /// </summary>
        /// <param name="duration">The duration in milliseconds, greater than zero.</param>
        /// <param name="offset">The position offset.</param>
        public void Show(int duration, Vector2 offset)
        {
            // A zero duration would make the meter stop immediately, so Show requires a duration
            // greater than zero.
            if (duration <= 0)
                throw new ArgumentOutOfRangeException(nameof(duration));

            Duration = duration;
            elapsedTime = duration;
            Offset = offset;
            // Offset is stored but applies only when Position is set next; the current position is
            // unchanged.
            Invalidate();
        }
    }
}
