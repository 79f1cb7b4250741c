using Microsoft.Xna.Framework;

namespace TinyEngine
{
    /// <summary>
    /// Base class for any object that can be drawn and, therefore, has visual appearance.
    /// </summary>
    public abstract class GameObject : IGameObject, ILoadState, IPauseable
    {
        #region Fields

        /// <summary>
        /// The object counts as paused while this is above zero.
        /// </summary>
        private int pauseCounter;

        #endregion
        #region Properties

        /// <summary>
        /// Gets a value indicating whether this instance can be drawn.
        /// </summary>
        /// <value><c>true</c> if this instance can be drawn; otherwise, <c>false</c>.</value>
        public virtual bool CanDraw
        {
            get { return AllowDraw; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can be updated.
        /// </summary>
        /// <value><c>true</c> if this instance can be updated; otherwise, <c>false</c>.</value>
        public virtual bool CanUpdate
        {
            get { return !IsPaused; }
        }

        /// <summary>
        /// Gets a value indicating whether the drawing of this instance is allowed.
        /// </summary>
        /// <value><c>true</c> if draw is allowed; otherwise, <c>false</c>.</value>
        public bool AllowDraw { get; set; } = true;

        /// <summary>
        /// Gets a value indicating whether this instance is paused.
        /// </summary>
        /// <value><c>true</c> if this instance is paused; otherwise, <c>false</c>.</value>
        public bool IsPaused
        {
            // Pause stops at one, so a single Resume always unpauses.
            get { return pauseCounter > 0; }
        }

        /// <summary>
        /// Gets the load state.
        /// </summary>
        /// <value>The load state.</value>
        public LoadState LoadState { get; private set; }

        #endregion

        /// <summary>
        /// Draws this instance.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Draw(GameTime gameTime)
        {
            if (CanDraw)
                OnDraw(gameTime);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Runs only from Unloaded, so repeated calls do nothing. During OnInitialize the state
            // reads Initializing.
            if (LoadState != LoadState.Unloaded)
                return;

            LoadState = LoadState.Initializing;
            OnInitialize();
            LoadState = LoadState.Initialized;
        }

        /// <summary>
        /// Loads the content of this instance.
        /// </summary>
        public void LoadContent()
        {
            // Has no effect unless Initialize has completed. Loading twice does nothing.
            if (LoadState != LoadState.Initialized)
                return;

            LoadState = LoadState.LoadingContent;
            OnLoadContent();
            LoadState = LoadState.Loaded;
        }

        /// <summary>
        /// Called while drawing the game object.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        protected virtual void OnDraw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Called while initializing the game object.
        /// </summary>
        protected virtual void OnInitialize()
        {
        }

        /// <summary>
        /// Called while loading content for the game object.
        /// </summary>
        protected virtual void OnLoadContent()
        {
        }

        /// <summary>
        /// Called while pausing the game object.
        /// </summary>
        protected virtual void OnPause()
        {
        }

        /// <summary>
        /// Called while resuming the game object.
        /// </summary>
        protected virtual void OnResume()
        {
        }

        /// <summary>
        /// Called while unloading the content for the game object.
        /// </summary>
        protected virtual void OnUnloadContent()
        {
        }

        /// <summary>
        /// Called while updating the game object.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        protected virtual void OnUpdate(GameTime gameTime)
        {
        }

        /// <summary>
        /// Pauses this instance.
        /// </summary>
        public void Pause()
        {
            if (IsPaused)
                return;

            // OnPause runs before the counter is raised, so IsPaused is still false inside it. A
            // second Pause is ignored.
            OnPause();
            pauseCounter++;
        }

        /// <summary>
        /// Resumes this instance.
        /// </summary>
        public void Resume()
        {
            if (!IsPaused)
                return;

            // OnResume runs after the counter reaches zero, so IsPaused is already false inside
            // it.
            pauseCounter--;

            if (pauseCounter == 0)
                OnResume();
        }
        
        /// <summary>
        /// Unloads the content of this instance.
        /// </summary>
        public void UnloadContent()
        {
            // Only loaded content is unloaded. The resulting Unloaded state allows Initialize and
            // LoadContent to run again.
            if (LoadState != LoadState.Loaded)
                return;

            LoadState = LoadState.UnloadingContent;
            OnUnloadContent();
            LoadState = LoadState.Unloaded;
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(GameTime gameTime)
        {
            // CanDraw and CanUpdate are virtual, so subclasses can suppress drawing or updating
            // without overriding Draw or Update.
            if (CanUpdate)
                OnUpdate(gameTime);
        }
    }
}
