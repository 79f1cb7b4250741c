using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Props
{
    /// <summary>
    /// The energy meter.
    /// </summary>
    [TinyEntity]
    public sealed class EnergyMeter : InteractiveThing
    {
        #region Fields

        /// <summary>
        /// Alternates between the two green shades; the meter picks one per frame from CurrentValue
        /// while active.
        /// </summary>
        private readonly Blinker<bool> blinker = new Blinker<bool>(true, false);
        private readonly ImageSprite ledSprite = new ImageSprite(NWGame.EnvironmentAtlas.Pixel);

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EnergyMeter"/> class.
        /// </summary>
        /// <param name="name">The name of the thing.</param>
        public EnergyMeter(string name) : base(name)
        {
            this.Atlas = NWGame.PropsAtlas;
            this.CollisionArea = new Rectangle(0, 26, 8, 3);
            this.InteractionFrameArea = new Rectangle(0, 0, 8, 16);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the meter is active.
        /// </summary>
        [TinyProperty]
        public bool IsActive { get; set; }

        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        [PersistentProperty]
        [TinyProperty]
        public int Progress { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the thing is being drawn.
        /// </summary>
        /// <param name="gameTime">A time value for this frame.</param>
        protected override void OnDraw(GameTime gameTime)
        {
            base.OnDraw(gameTime);
            this.ledSprite.Draw(gameTime);
        }

        /// <summary>
        /// Called when the content should be loaded.
        /// </summary>
        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            // Blinking starts only once content is loaded, flipping every 500 ms.
            this.blinker.Start(500);
        }

        /// <summary>
        /// Called when the current position has changed.
        /// </summary>
        protected override void OnPositionChanged()
        {
            base.OnPositionChanged();
            // The LED is a single pixel placed 4 right and 11 down from the top-left of the
            // bounding box, so it follows every move.
            this.ledSprite.Position = this.BoundingBox.GetPoint(RectanglePoint.LeftTop, 4, 11);
        }

        /// <summary>
        /// Called when the entity should be updated.
        /// </summary>
        /// <param name="gameTime">A time value for this frame.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            this.blinker.Update(gameTime);

            // Inactive meters show a steady red LED; only active meters blink green.
            if (this.IsActive)
            {
                this.ledSprite.Color = this.blinker.CurrentValue ? ColorPalette.LedGreen1 : ColorPalette.LedGreen2;
            }
            else
            {
                this.ledSprite.Color = ColorPalette.LedRed;
            }
        }

        #endregion
    }
}
