using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using TinyEngine;
using NineWitches.Effects;


namespace NineWitches.Environment
{
    /// <summary>
    /// Represents the environment properties and associated objects of a location.
    /// </summary>
    public sealed class LocationEnvironment
    {
        #region Methods

        #region Internal methods

        /// <summary>
        /// Internal so that only the game assembly creates environments.
        /// </summary>
        internal LocationEnvironment() { }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets a not used <see cref="Worm"/> object in this location, or <see langword="null"/> if the worm list is full.
        /// </summary>
        /// <returns>A not used <see cref="Worm"/> object in this location, or <see langword="null"/> if the worm list is full.</returns>
        public Worm GetUnusedWorm()
        {
            // Linear scan over up to 500 worms; a worm with no parent counts as free.
            for (int i = 0; i < Worms.Count; i++)
            {
                Worm worm = Worms[i];
                // The caller must attach the returned worm, otherwise the next call returns the
                // same one.
                if (worm.Parent == null) return worm;
            }
            // Returns null when every worm is in use, or when Prepare has not run yet.
            return null;
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Gets a <see cref="bool"/> value indicating whether this <see cref="LocationEnvironment"/> instance is previously prepared.
        /// </summary>
        public bool IsPrepared { get; private set; }

        /// <summary>
        /// Prepares this <see cref="LocationEnvironment"/> instance.
        /// </summary>
        public void Prepare()
        {
            // The pools are fixed in size and built only once, so repeated calls keep the existing
            // creatures.
            if (IsPrepared) return;

            // Creatures start with no parent (null) so they count as free until placed in a
            // location.
            var rats = new Rat[5];
            for (int i = 0; i < rats.Length; i++) rats[i] = new Rat(null);
            Rats = new ReadOnlyCollection<Rat>(rats);

            var ravens = new Raven[10];
            for (int i = 0; i < ravens.Length; i++) ravens[i] = new Raven(null);
            Ravens = new ReadOnlyCollection<Raven>(ravens);

            // The worm pool is the largest; GetUnusedWorm cannot hand out more than these 500.
            var worms = new Worm[500];
            for (int i = 0; i < worms.Length; i++) worms[i] = new Worm(null);
            Worms = new ReadOnlyCollection<Worm>(worms);

            IsPrepared = true;
        }


        /// <summary>
        /// Gets a <see cref="FlashbackEffect"/> object to handle flashbacks.
        /// </summary>
        public FlashbackEffect FlashbackEffect { get; } = new FlashbackEffect();

        /// <summary>
        /// Gets a <see cref="HellLightningBolt"/> object for handling hell lightning bolts.
        /// </summary>
        public HellLightningBolt HellLightningBolt { get; } = new HellLightningBolt();

        /// <summary>
        /// Gets a <see cref="HereafterLight"/> object for handling healing lights.
        /// </summary>
        public HereafterLight HereafterLight { get; } = new HereafterLight();

        /// <summary>
        /// Gets a <see cref="ScreenEffects"/> object for handling screen effects.
        /// </summary>
        public ScreenEffects ScreenEffects { get; } = new ScreenEffects();

        /// <summary>
        /// Gets a <see cref="Sky"/> instance for handling the sky.
        /// </summary>
        public Sky Sky { get; } = new Sky();

        /// <summary>
        /// Gets the <see cref="LocationEnvironment"/> water object.
        /// </summary>
        public LocationWater Water { get; } = new LocationWater();

        /// <summary>
        /// Gets a <see cref="GameObjectPool{WaterImpactWaveEffect}"/> for handling impact wave effects that appear when any thing falls in the water.
        /// </summary>
        public GameObjectPool<WaterImpactWaveEffect> WaterImpacts { get; } = new GameObjectPool<WaterImpactWaveEffect>();

        /// <summary>
        /// Gets a <see cref="ReadOnlyCollection{Rat}"/> object that contains the rats of the environment.
        /// </summary>
        public ReadOnlyCollection<Rat> Rats { get; private set; }

        /// <summary>
        /// Gets a <see cref="ReadOnlyCollection{Raven}"/> object that contains the ravens of the environment.
        /// </summary>
        public ReadOnlyCollection<Raven> Ravens { get; private set; }

        /// <summary>
        /// Gets a <see cref="ReadOnlyCollection{Worm}"/> object that contains the worms of the environment.
        /// </summary>
        public ReadOnlyCollection<Worm> Worms { get; private set; }

        /// <summary>
        /// Updates game objects in this environment.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(GameTime gameTime)
        {
            // Reached through the session, not the own property, so the result depends on this
            // instance being the session's environment.
            NWGame.Session.Environment.WaterImpacts.Update(gameTime);
            Water.Update(gameTime);
            FlashbackEffect.Update(gameTime);
            HereafterLight.Update(gameTime);
            HellLightningBolt.Update(gameTime);
            ScreenEffects.Update(gameTime);
        }

        /// <summary>
        /// Gets or sets the wind intensity.
        /// </summary>
        public WindIntensity WindIntensity { get; set; }
        #endregion
    }
}
