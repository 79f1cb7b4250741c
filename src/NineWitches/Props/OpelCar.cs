using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Props
{
    /// <summary>
    /// The Opel car.
    /// </summary>
    [TinyEntity]
    public sealed class OpelCar : Vehicle
    {
        #region Fields

        private readonly ImageSprite trunk;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpelCar"/> class.
        /// </summary>
        /// <param name="name">The name of the thing.</param>
        public OpelCar(string name) : base(name)
        {
            this.CollisionArea = new Rectangle(-4, 19, 71, 8);
            this.HitArea = new Rectangle(5, 9, 56, 12);
            this.Size = BodySize.Large;
            this.Speed = 30;
            this.FastSpeed = 100;
            // The trunk pivots on its right-bottom corner.
            this.trunk = new ImageSprite(this.Atlas[this.ImagePath + "Trunk"]) { PivotOrigin = RectanglePoint.RightBottom };
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the trunk is open.
        /// </summary>
        [PersistentProperty]
        [TinyProperty]
        public bool IsTrunkOpen { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the position of the light.
        /// </summary>
        /// <returns>The position of the light source emitted by the thing.</returns>
        protected override Vector2 GetLightPosition()
        {
            // Headlight sits 4 pixels inside the right edge, vertically centred.
            return this.BoundingBox.GetPoint(RectanglePoint.Right, -4, 0);
        }

        /// <summary>
        /// Called when the thing is being drawn.
        /// </summary>
        /// <param name="gameTime">A time value for this frame.</param>
        protected override void OnDraw(GameTime gameTime)
        {
            base.OnDraw(gameTime);

            if (this.IsTrunkOpen)
            {
                // Placed on every draw with the prop's shake offset so the open trunk bounces with
                // the car.
                this.trunk.Position = this.BoundingBox.GetPoint(RectanglePoint.LeftTop, 6, 14 + this.ShakeVerticalOffset);
                this.trunk.Draw(gameTime);
            }
        }

        #endregion
    }
}
