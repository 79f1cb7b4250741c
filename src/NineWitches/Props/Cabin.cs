using Microsoft.Xna.Framework;
using NineWitches.Effects;
using SylaTo.Scripting;

namespace NineWitches.Props
{
    /// <summary>
    /// The witch's cabin.
    /// </summary>
    [TinyEntity]
    public sealed class Cabin : InteractiveThing
    {
        #region Fields

        private readonly ChimnySmokeEffect smoke = new ChimnySmokeEffect();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Cabin"/> class.
        /// </summary>
        /// <param name="name">The name of the thing.</param>
        public Cabin(string name) : base(name)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the position of the smoke.
        /// </summary>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public Vector2 ChimnySmokePosition { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the thing is being drawn.
        /// </summary>
        /// <param name="gameTime">A time value for this frame.</param>
        protected override void OnDraw(GameTime gameTime)
        {
            // Smoke is drawn before the cabin so the building covers its base.
            this.smoke.Draw(gameTime);
            base.OnDraw(gameTime);
        }

        /// <summary>
        /// Called when the content should be loaded.
        /// </summary>
        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            // ChimnySmokePosition is read only here, so changing it after content loads does not
            // move the smoke.
            this.smoke.Start(this.ChimnySmokePosition, this.Atlas.GetImage("ChimnySmoke"));
        }

        /// <summary>
        /// Called when the entity should be updated.
        /// </summary>
        /// <param name="gameTime">A time value for this frame.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            this.smoke.Update(gameTime);
        }

        #endregion
    }
}
