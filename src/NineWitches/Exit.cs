using Microsoft.Xna.Framework;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
    /// <summary>
    /// Contains a collection of directions that the exit can be auto-layout-ed.
    /// </summary>
    public enum ExitAutoLayoutDirection
    {
        /// <summary>
        /// No auto-layout will be applied.
        /// </summary>
        None = 0,
        /// <summary>
        /// The exit will be placed on the left border of the room.
        /// </summary>
        Left = 1,
        /// <summary>
        /// The exit will be placed on the right border of the room.
        /// </summary>
        Right = 2,
        /// <summary>
        /// The exit will be placed on the upper border of the room.
        /// </summary>
        Up = 3,
        /// <summary>
        /// The exit will be placed on the bottom border of the room.
        /// </summary>
        Down = 4
    }

    /// <summary>
    /// Represents the exit to a room.
    /// </summary>
    [TinyEntity]
    public sealed class Exit : Connection
    {
        #region Public Properties

        /// <summary>
        /// Always true, so the exit's outcome triggers without an explicit interaction.
        /// </summary>
        public override bool AutoTriggerOutcome
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Public Properties (Tiny Properties)
        /// <summary>
        /// Gets or sets the direction to which auto-layout will be performed.
        /// </summary>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public ExitAutoLayoutDirection AutoLayoutDirection { get; set; }
        /// <summary>
        /// Gets or sets the offset to which the exit is auto-layout-ed, if auto-layout is active.
        /// </summary>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public Vector2 AutoLayoutDirectionOffset { get; set; }
        #endregion

        /// <summary>
        /// Creates an instance of Exit.
        /// </summary>
        /// <param name="name">The friendly name given to this exit.</param>
        public Exit(string name) : base(name)
        {

        }

        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            Layout();
        }
        /// <summary>
        /// Auto-layouts this exit.
        /// </summary>
        public void Layout()
        {
            if (AutoLayoutDirection == ExitAutoLayoutDirection.Left)
            {
                // Placed just past the left edge; the right-top pivot puts the whole exit outside
                // the room.
                PivotOrigin = RectanglePoint.RightTop;
                PositionX = -1;
            }
            else if (AutoLayoutDirection == ExitAutoLayoutDirection.Right)
            {
                PivotOrigin = RectanglePoint.LeftTop;
                // One unit past the room width; the left-top pivot puts it fully outside.
                PositionX = NWGame.Session.Location.BoundingBox.Width + 1;
            }
            else if (AutoLayoutDirection == ExitAutoLayoutDirection.Up)
            {
                PivotOrigin = RectanglePoint.LeftBottom;
                PositionY = 0;
            }
            else if (AutoLayoutDirection == ExitAutoLayoutDirection.Down)
            {
                PivotOrigin = RectanglePoint.LeftTop;
                // Placed at the room height; the left-top pivot puts it just below the room.
                PositionY = NWGame.Session.Location.BoundingBox.Height;
            }
            // The offset is added even when the direction is None, so it always moves the exit.
            Position = Position + AutoLayoutDirectionOffset;
        }
    }
}
