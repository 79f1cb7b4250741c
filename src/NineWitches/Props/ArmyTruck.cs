using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Props
{
    /// <summary>
    /// An army truck.
    /// </summary>
    [TinyEntity]
    public sealed class ArmyTruck : Vehicle
    {
        #region Fields

        /// <summary>
        /// All four overlays pivot on their bottom so they line up with the truck's own position.
        /// </summary>
        private readonly ImageSprite bartender = new ImageSprite { PivotOrigin = RectanglePoint.Bottom };
        private readonly ImageSprite drunken = new ImageSprite { PivotOrigin = RectanglePoint.Bottom };
        private readonly ImageSprite flammenbuch = new ImageSprite { PivotOrigin = RectanglePoint.Bottom };
        private readonly ImageSprite soldiers = new ImageSprite { PivotOrigin = RectanglePoint.Bottom };

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ArmyTruck"/> class.
        /// </summary>
        /// <param name="name">The name of the thing.</param>
        public ArmyTruck(string name) : base(name)
        {
            this.Atlas = NWGame.PropsAtlas;
            this.CollisionArea = new Rectangle(-5, 44, 92, 15);
            this.HitArea = new Rectangle(0, 18, 82, 20);
            this.Size = BodySize.Large;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the campain bartender is displayed.
        /// </summary>
        [TinyProperty]
        public bool ShowBartender { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the campain commercial posters are displayed.
        /// </summary>
        [TinyProperty]
        public bool ShowDrunken { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the campain flammenbuch posters are displayed.
        /// </summary>
        [TinyProperty]
        public bool ShowFlammenbuch { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the campain soldiers posters are displayed.
        /// </summary>
        [TinyProperty]
        public bool ShowSoldiers { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the atlas has changed.
        /// </summary>
        protected override void OnAtlasChanged()
        {
            base.OnAtlasChanged();
            // Overlays are reloaded from the current atlas whenever it changes; a null atlas
            // leaves them with no image.
            this.bartender.Image = this.Atlas?.GetImage(this.ImagePath + "Bartender");
            this.drunken.Image = this.Atlas?.GetImage(this.ImagePath + "Drunken");
            this.flammenbuch.Image = this.Atlas?.GetImage(this.ImagePath + "Flammenbuch");
            this.soldiers.Image = this.Atlas?.GetImage(this.ImagePath + "Soldiers");
        }

        /// <summary>
        /// Gets the position of the light.
        /// </summary>
        /// <returns>The position of the light source emitted by the thing.</returns>
        protected override Vector2 GetLightPosition()
        {
            // The light sits 81 right and 44 down, relative to the truck.
            return this.GetRelativePoint(81, 44);
        }

        /// <summary>
        /// Called when the thing is being drawn.
        /// </summary>
        /// <param name="gameTime">A time value for this frame.</param>
        protected override void OnDraw(GameTime gameTime)
        {
            // Overlays are drawn after the truck body so they appear on top of it, each only while
            // its flag is set.
            base.OnDraw(gameTime);

            if (this.ShowBartender)
            {
                this.bartender.Draw(gameTime);
            }

            if (this.ShowDrunken)
            {
                this.drunken.Draw(gameTime);
            }

            if (this.ShowFlammenbuch)
            {
                this.flammenbuch.Draw(gameTime);
            }

            if (this.ShowSoldiers)
            {
                this.soldiers.Draw(gameTime);
            }
        }

        /// <summary>
        /// Called when the current position has changed.
        /// </summary>
        protected override void OnPositionChanged()
        {
            // Overlays follow the truck and copy its engine shake offset, so they bounce with the
            // body.
            base.OnPositionChanged();
            this.bartender.Position = this.Position;
            this.bartender.PositionY += this.EngineShakeVerticalOffset;
            this.drunken.Position = this.Position;
            this.drunken.PositionY += this.EngineShakeVerticalOffset;
            this.flammenbuch.Position = this.Position;
            this.flammenbuch.PositionY += this.EngineShakeVerticalOffset;
            this.soldiers.Position = this.Position;
            this.soldiers.PositionY += this.EngineShakeVerticalOffset;
        }

        /// <summary>
        /// Called when the entity should be updated.
        /// </summary>
        /// <param name="gameTime">A time value for this frame.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            // Effects are copied every frame so the overlays flip together with the truck when it
            // turns.
            base.OnUpdate(gameTime);
            this.bartender.Effects = this.Effects;
            this.drunken.Effects = this.Effects;
            this.flammenbuch.Effects = this.Effects;
            this.soldiers.Effects = this.Effects;
        }

        #endregion
    }
}
