using Microsoft.Xna.Framework;

namespace TinyEngine
{
    /// <summary>
    /// Base class of every screen. <see cref="TinyGame"/> keeps the pushed scenes in a stack: the top
    /// one is active, handles input and is updated; the ones below are drawn down to the first
    /// background scene.
    /// </summary>
    public abstract class Scene : GameObject, IInputHandler
    {
        #region Constructors

        protected Scene()
        {
            Width = TinyGame.Instance?.BaseWidth ?? 0;
            Height = TinyGame.Instance?.BaseHeight ?? 0;
        }

        protected Scene(SceneSettings sceneSettings)
            : this()
        {
            SceneSettings = sceneSettings;
        }

        #endregion Constructors

        #region Properties

        /// <summary>Gets a value indicating whether this scene can handle input.</summary>
        public virtual bool CanHandleInput => true;

        /// <summary>
        /// Gets a value indicating whether this scene handles the audio itself, so the game neither
        /// pauses nor resumes the sounds when it loses or regains focus.
        /// </summary>
        public virtual bool HasAudioControl => false;

        /// <summary>Gets or sets the height of the scene in pixels.</summary>
        public int Height { get; set; }

        /// <summary>Gets a value indicating whether this scene hides every scene below it.</summary>
        public bool IsBackground => SceneSettings.HasFlag(SceneSettings.Background);

        /// <summary>Gets a value indicating whether this scene is a menu.</summary>
        public bool IsMenu => SceneSettings.HasFlag(SceneSettings.Menu);

        /// <summary>Gets a value indicating whether this scene is in the scene stack.</summary>
        public bool IsPushed => TinyGame.Instance.IsScenePushed(this);

        /// <summary>Gets a value indicating whether this scene is the active one, the top of the stack.</summary>
        public bool IsSceneActive { get; private set; }

        /// <summary>Gets a value indicating whether the screen transition is running.</summary>
        public bool IsScreenTransitionRunning => ScreenTransition != null && ScreenTransition.IsRunning;

        /// <summary>Gets the settings of the scene.</summary>
        public SceneSettings SceneSettings { get; }

        /// <summary>Gets or sets the transition drawn over the scene; it is updated with the scene.</summary>
        public Transition ScreenTransition { get; set; }

        /// <summary>Gets or sets the width of the scene in pixels.</summary>
        public int Width { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>Called by the game when the scene becomes the top of the stack.</summary>
        public void Activate()
        {
            IsSceneActive = true;
            OnActivate();
        }

        /// <summary>Called by the game when the scene stops being the top of the stack.</summary>
        public void Deactivate()
        {
            IsSceneActive = false;
            OnDeactivate();
        }

        /// <summary>Draws the screen transition.</summary>
        public void DrawScreenTransition(GameTime gameTime)
        {
            if (ScreenTransition != null)
                OnDrawScreenTransition(gameTime);
        }

        /// <summary>Handles the input of the active scene.</summary>
        public InputHandleResult HandleInput(GameTime gameTime)
            => CanHandleInput ? OnHandleInput(gameTime) : InputHandleResult.Unhandled;

        /// <summary>Lays the scene out again, for example after the language changed.</summary>
        public void Invalidate()
        {
            OnInvalidate();
        }

        /// <summary>Pops this scene, with every scene above it, if it is pushed.</summary>
        public void PopScene()
        {
            while (IsPushed)
                TinyGame.Instance.PopScene();
        }

        /// <summary>Pushes this scene on top of the stack.</summary>
        public void PushScene()
        {
            TinyGame.Instance.PushScene(this);
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate()
        {
        }

        /// <summary>Draws the screen transition; the subclass sets up the sprite batch.</summary>
        protected virtual void OnDrawScreenTransition(GameTime gameTime)
        {
        }

        protected virtual InputHandleResult OnHandleInput(GameTime gameTime) => InputHandleResult.Unhandled;

        protected virtual void OnInvalidate()
        {
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            ScreenTransition?.Update(gameTime);
        }

        #endregion Methods
    }
}
