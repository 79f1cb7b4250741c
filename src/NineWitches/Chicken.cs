using NineWitches;
using NineWitches.AI;
using NineWitches.AI.Controllers;
using TinyEngine;
using SylaTo;
using SylaTo.Scripting;

namespace NineWitches
{
    /// <summary>
    /// Represents a common chicken that populates the game world
    /// </summary>
    [TinyEntity]
    public sealed class Chicken : LivingThing
    {
        #region Declarations

        #region Private Fields

        private readonly ChickenController controller;

        #endregion Private Fields

        #endregion Declarations

        #region Constructors

        /// <summary>
        /// Initializes a new instance of Chicken class
        /// </summary>
        public Chicken(string name) : base(name)
        {
            Atlas = NWGame.CharactersAtlas;
            // Chickens have a higher blocking level than player characters, who use 1.
            ColliderBlockingLevel = 5;
            controller = new ChickenController(this);
            IsTerrainSensitive = false;
            ShadowSize = 6;
            Size = BodySize.Small;
            Speed = 50;
            FastSpeed = 100;
        }

        #endregion Constructors

        #region Methods

        #region Protected Internal Methods

        /// <summary>
        /// Sets the environment state initially upon entering to a room
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            // The controller is set on initialize, so it starts each time the chicken enters a
            // room.
            Controller = controller;
        }

        #endregion Protected Internal Methods

        #endregion Methods

        #region Properties

        /// <summary>
        /// The chicken is considered missing
        /// </summary>
        [PersistentProperty]
        [TinyProperty]
        public bool IsMissing { get; set; }

        /// <summary>
        /// The chicken is panicked
        /// </summary>
        [TinyProperty]
        public bool IsScared { get; set; }

        /// <summary>
        /// Determines if the character is too close to the chicken
        /// </summary>
        public bool IsThreatNearby
        {
            get
            {
                PlayerCharacter avatar = NWGame.Session.Avatar;
                // Astral-plane avatars don't scare chickens. The check is a box, not a circle: X
                // and Y are each compared to their own range.
                return avatar != null && !avatar.IsSoul &&
                    (System.Math.Abs(avatar.PositionX - PositionX) <= GameConfig.ChickenThreatDetectionRange.X && System.Math.Abs(avatar.PositionY - PositionY) <= GameConfig.ChickenThreatDetectionRange.Y);
            }
        }

        #endregion Properties
    }
}
