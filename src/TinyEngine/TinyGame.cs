using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TinyEngine
{
    /// <summary>
    /// Provides basic graphics device initialization, game logic, and rendering code.
    /// </summary>
    public class TinyGame : Game
    {
        #region Fields

        /// <summary>
        /// Index 0 is the top of the stack and the current scene. Pushed scenes are inserted at the
        /// front, and pops remove from the front.
        /// </summary>
        private readonly List<Scene> scenes = new List<Scene>();
        /// <summary>
        /// Ordered back to front: the deepest visible scene comes first and the current scene last.
        /// It is rebuilt only when invalidateVisibleScenes is set.
        /// </summary>
        private readonly List<Scene> visibleScenes = new List<Scene>();
        /// <summary>
        /// Push and pop set this flag. Update consumes it after scenes have run, so the visible
        /// list is never rebuilt while it is being iterated.
        /// </summary>
        private bool invalidateVisibleScenes;
        /// <summary>
        /// Guards against re-entry. A push or pop started from a scene's Activate, Deactivate,
        /// Initialize or LoadContent throws instead of nesting.
        /// </summary>
        private bool isChangingScene;
        /// <summary>
        /// True from focus loss until focus is regained. This makes Pause and Resume run once per
        /// transition rather than every frame.
        /// </summary>
        private bool isDeactivated;
        private Form gameForm;
        /// <summary>
        /// The scene whose push paused the music. Only popping this scene resumes the music.
        /// </summary>
        private Scene musicOwnerScene;
        /// <summary>
        /// Static and created lazily by the first DrawRectangle call, then shared by all later
        /// calls.
        /// </summary>
        private static Texture2D singlePixelTexture;
        /// <summary>
        /// The scene whose push paused sounds. Only popping this scene resumes them.
        /// </summary>
        private Scene soundOwnerScene;

        #endregion
        #region Properties

        /// <summary>
        /// Gets the height in pixels in which the Window was initialized.
        /// </summary>
        /// <value>The base height.</value>
        public int BaseHeight { get; private set; }

        /// <summary>
        /// Gets the width in pixels in which the Window was initialized.
        /// </summary>
        /// <value>The base width.</value>
        public int BaseWidth { get; private set; }

        /// <summary>
        /// Gets the graphics device manager to control the presentation of graphics devices.
        /// </summary>
        /// <value>The graphics.</value>
        public GraphicsDeviceManager Graphics { get; private set; }

        /// <summary>
        /// Gets the instance of the current game, to be used as singleton.
        /// </summary>
        /// <value>The instance.</value>
        public static TinyGame Instance { get; private set; }

        /// <summary>
        /// Gets the current scene.
        /// </summary>
        /// <value>The current scene.</value>
        public Scene CurrentScene
        {
            // Returns null when no scene is pushed; callers in this class check for that.
            get { return scenes.Count == 0 ? null : scenes[0]; }
        }

        /// <summary>
        /// Gets a value indicating whether debug mode is enabled.
        /// </summary>
        /// <value><c>true</c> if debug mode is enabled; otherwise, <c>false</c>.</value>
        public static bool DebugMode { get; private set; }

        /// <summary>
        /// Gets a value that specifies the maximum number of decimals for floating point arithmetics.
        /// A value of -1 indicates no constraints.
        /// </summary>
        /// <value>The number of decimals.</value>
        public int FloatingPointPrecision { get; set; } = -1;

        /// <summary>
        /// Gets the previous scene.
        /// </summary>
        /// <value>The previous scene.</value>
        public Scene PreviousScene { get; private set; }

        /// <summary>
        /// Gets the render target chain.
        /// </summary>
        /// <value>The render target chain.</value>
        public RenderTarget2DChain RenderTargets { get; private set; }

        /// <summary>
        /// Gets the total number of pushed scenes.
        /// </summary>
        /// <value>The scene count.</value>
        public int SceneCount => scenes.Count;

        /// <summary>
        /// Gets the actual height in pixels.
        /// </summary>
        /// <value>The height of the viewport.</value>
        public int ScreenHeight { get; private set; }

        /// <summary>
        /// Gets the actual width in pixels.
        /// </summary>
        /// <value>The width of the viewport.</value>
        public int ScreenWidth { get; private set; }

        /// <summary>
        /// Gets the sprite batch.
        /// </summary>
        /// <value>The sprite batch.</value>
        public SpriteBatch SpriteBatch { get; private set; }

        /// <summary>
        /// Gets the startup directory.
        /// </summary>
        /// <value>The startup directory.</value>
        public string StartupDirectory { get; private set; }

        /// <summary>
        /// Gets the view port adapter.
        /// </summary>
        /// <value>The view port adapter.</value>
        public ViewportAdapter ViewportAdapter { get; private set; }

        #endregion
        #region Constructors and Finalizer

        /// <summary>
        /// Initializes a new instance of the <see cref="T:TinyEngine.TinyGame"/> class.
        /// </summary>
        /// <param name="contentRootDirectory">The content root directory.</param>
        /// <param name="baseWidth">The base width.</param>
        /// <param name="baseHeight">The base height.</param>
        /// <exception cref="InvalidOperationException">
        /// An instance has already been created.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// @contentRootDirectory is <c>null</c> or only contains whitespace characters.
        /// </exception>
        public TinyGame(string contentRootDirectory, int baseWidth, int baseHeight)
        {
            // Only one instance may exist per process, because Instance is never cleared.
            if (Instance != null)
                throw new InvalidOperationException("An instance has already been created.");
            if (string.IsNullOrWhiteSpace(contentRootDirectory))
                throw new ArgumentNullException("contentRootDirectory");
            
            // We need to know where the game was started from because the game might load
            // files with a relative path. If the working directory gets changed because
            // of that, there might be errors loading the files in the next call.
            StartupDirectory = Environment.CurrentDirectory;

            // The graphics device manager must exist before Initialize and before
            // SwitchToFullScreen, which throws without it.
            Graphics = new GraphicsDeviceManager(this);
            // The replacement content manager reuses the service provider of the default one.
            Content = new TinyContentManager(Content.ServiceProvider, contentRootDirectory);
            
            // Set game instance.
            Instance = this;
            // Instance is assigned only after both argument checks, so a constructor that throws
            // leaves it null.
            BaseWidth = baseWidth;
            BaseHeight = baseHeight;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Handles a state change when the game has been activated.
        /// </summary>
        private void ActivateCore()
        {
            // With an empty stack, neither scenes nor audio are touched.
            if (CurrentScene == null)
                return;

            CurrentScene.Resume();
            // A scene with audio control handles its own sound, so the global resume and pause are
            // skipped for it.
            if (!CurrentScene.HasAudioControl)
                SoundEngine.ResumeAll();
        }

        /// <summary>
        /// Handles a state change when the game has been deactivated.
        /// </summary>
        private void DeactivateCore()
        {
            if (CurrentScene == null)
                return;

            CurrentScene.Pause();
            if (!CurrentScene.HasAudioControl)
                SoundEngine.PauseAll();
        }

        /// <summary>
        /// Draws the current scene.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        private void DrawScenes(GameTime gameTime)
        {
            // Draws back to front, so the current scene, which is last, ends up on top.
            for (int i = 0; i < visibleScenes.Count; i++)
            {
                // Every entry except the last (the current scene) is skipped if it is flagged
                // HiddenWhileInactive. With three visible scenes where the first two are flagged,
                // only the third is drawn.
                if (i < visibleScenes.Count - 1 && (visibleScenes[i].SceneSettings & SceneSettings.HiddenWhileInactive) == SceneSettings.HiddenWhileInactive)
                    continue;

                // The transition is drawn after the scene so that it overlays it.
                visibleScenes[i].Draw(gameTime);
                visibleScenes[i].DrawScreenTransition(gameTime);
            }
        }

        /// <summary>
        /// Rebuilds the list of visible scenes.
        /// </summary>
        private void InvalidateVisibleScenes()
        {
            // An empty stack leaves the list empty, so nothing is drawn.
            visibleScenes.Clear();
            if (CurrentScene == null)
                return;

            // First in list is always visible. Others in stack might be visible, too.
            visibleScenes.Add(CurrentScene);

            // If scene is a background, no other scene is shown.
            if (CurrentScene.IsBackground)
                return;

            // Add any other scenes from background.
            if (scenes.Count > 1)
            {
                // Walks down the stack and inserts each scene at the front, stopping after the
                // first background scene, which is included. For the stack [C, B(background), A],
                // the result is [B, C].
                for (int i = 1; i < scenes.Count; i++)
                {
                    visibleScenes.Insert(0, scenes[i]);
                    if (scenes[i].IsBackground)
                        break;
                }
            }
        }

        /// <summary>
        /// Updates the game's active state.
        /// </summary>
        private void UpdateActiveState()
        {
            if (IsActive)
            {
                // Focus regained while minimized does not resume; resuming waits until the window
                // is restored.
                if (isDeactivated && gameForm.WindowState != FormWindowState.Minimized)
                {
                    // Focus was gained.
                    ActivateCore();
                    isDeactivated = false;
                }
            }
            else if (!isDeactivated)
            {
                // Focus was lost.
                DeactivateCore();
                isDeactivated = true;
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Drawn scenes go into a render target.
            ViewportAdapter?.Prepare();
#pragma warning disable CS0618
            RenderTargets.Swap();
#pragma warning restore CS0618

            // Draw the current scene.
            DrawScenes(gameTime);
            OnDraw(gameTime);

            // Restores the back buffer as the target after all scene and subclass drawing.
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // Read after base.Initialize so that the window handle exists. UpdateActiveState reads
            // the window state from this form.
            gameForm = Form.FromHandle(Window.Handle) as Form;
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            // Must be created before SwitchToFullScreen, which resizes the adapter and sizes the
            // render targets from its viewport.
            ViewportAdapter = new ViewportAdapter(this, BaseWidth, BaseHeight);
            SwitchToFullScreen();
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected virtual void OnDraw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // In debug mode, focus loss does not pause scenes or audio. Updates still stop below
            // while the game is inactive.
            if (!DebugMode)
                UpdateActiveState();
            // While inactive, neither input, sound nor scenes are updated, and pending
            // visible-list rebuilds wait.
            if (!IsActive)
                return;

            InputEngine.Update(gameTime);
            SoundEngine.Update(gameTime);

            // A paused current scene freezes all scene updates, including the scenes kept alive
            // beneath it.
            if (CurrentScene != null && !CurrentScene.IsPaused)
            {
                // If this scene allows new scene to update, update the others.
                if ((CurrentScene.SceneSettings & SceneSettings.KeepPreviousScenesAlive) == SceneSettings.KeepPreviousScenesAlive)
                    for (int i = 0; i < visibleScenes.Count - 1; i++)
                        visibleScenes[i].Update(gameTime);

                // Update the current scene.
                CurrentScene.HandleInput(gameTime);
                // Input is handled before Update, so the update sees this frame's input decisions.
                CurrentScene.Update(gameTime);
            }

            // Update viewable scene list if necessary.
            if (invalidateVisibleScenes)
            {
                // The flag is cleared before rebuilding, and the rebuild happens before Draw, so a
                // push or pop made during this Update is drawn in the same frame.
                invalidateVisibleScenes = false;
                InvalidateVisibleScenes();
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Clamps the specified value to the floating point precision threshold.
        /// </summary>
        /// <param name="value">The vector.</param>
        /// <returns>The value.</returns>
        public Vector2 ClampToFloatingPointPrecision(Vector2 value)
        {
            return ClampToFloatingPointPrecision(value, Instance.FloatingPointPrecision);
        }

        /// <summary>
        /// Clamps the specified value to the specified floating point precision threshold.
        /// </summary>
        /// <param name="value">The vector.</param>
        /// <param name="decimals">The amount of decimals to keep.</param>
        /// <returns>The value.</returns>
        public Vector2 ClampToFloatingPointPrecision(Vector2 value, int decimals)
        {
            // A precision of -1 returns the value unchanged.
            if (decimals != -1)
                return GameHelper.Round(value, decimals);

            return value;
        }

        /// <summary>
        /// Clamps the specified value to the floating point precision threshold.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The value.</returns>
        public float ClampToFloatingPointPrecision(float value)
        {
            return ClampToFloatingPointPrecision(value, Instance.FloatingPointPrecision);
        }

        /// <summary>
        /// Clamps the specified value to the specified floating point precision threshold.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="decimals">The amount of decimals to keep.</param>
        /// <returns>The value.</returns>
        public float ClampToFloatingPointPrecision(float value, int decimals)
        {
            if (decimals != -1)
                return GameHelper.Round(value, decimals);

            return value;
        }

        /// <summary>
        /// Clears all pushed scenes.
        /// </summary>
        public void ClearScenes()
        {
            // Pops one scene at a time, top first, so each scene gets its unload, deactivate and
            // audio handoff.
            while (scenes.Count > 0)
                PopScene();
        }

        /// <summary>
        /// Creates a new TinyContentManager that can be used to load optional game content.
        /// </summary>
        /// <returns>The content manager.</returns>
        public TinyContentManager CreateContentManager()
        {
            // A separate manager with the same root directory, so its content can be unloaded
            // without touching the game's Content.
            return new TinyContentManager(Content.ServiceProvider, Content.RootDirectory);
        }

        /// <summary>
        /// Creates a new render target at the game's current resolution.
        /// </summary>
        /// <param name="usage">The render target usage.</param>
        /// <returns>The render target.</returns>
        public RenderTarget2D CreateRenderTarget(RenderTargetUsage usage)
        {
            // Sized from the viewport adapter rather than the back buffer, so ViewportAdapter must
            // already exist.
            return new RenderTarget2D(GraphicsDevice, ViewportAdapter.Viewport.Width, ViewportAdapter.Viewport.Height,
                false, SurfaceFormat.Color, DepthFormat.None, 0, usage);
        }

        /// <summary>
        /// Creates a new render target chain at the game's current resolution.
        /// </summary>
        /// <returns>The render target chain.</returns>
        public RenderTarget2DChain CreateRenderTargetChain()
        {
            // Both targets preserve their contents, so earlier drawing survives a switch of render
            // target.
            return new RenderTarget2DChain(GraphicsDevice,
                CreateRenderTarget(RenderTargetUsage.PreserveContents),
                CreateRenderTarget(RenderTargetUsage.PreserveContents));
        }

        /// <summary>
        /// Draws a rectangle.
        /// </summary>
        /// <param name="rect">The rectangle.</param>
        /// <param name="color">The color.</param>
        public void DrawRectangle(Rectangle rect, Color color)
        {
            if (singlePixelTexture == null)
            {
                singlePixelTexture = new Texture2D(GraphicsDevice, 1, 1);
                // A white pixel lets the color passed to Draw become the final color. Calls must
                // happen between SpriteBatch.Begin and End.
                singlePixelTexture.SetData(new[] { Color.White });
            }

            SpriteBatch.Draw(singlePixelTexture, rect, color);
        }

        /// <summary>
        /// Determines whether the given scene is currently pushed.
        /// </summary>
        /// <param name="scene">The scene.</param>
        /// <returns><c>true</c> if the scene is pushed; otherwise, <c>false</c>.</returns>
        public bool IsScenePushed(Scene scene)
        {
            return scenes.Contains(scene);
        }

        /// <summary>
        /// Removes the current scene.
        /// </summary>
        public Scene PopScene()
        {
            if (scenes.Count == 0)
                throw new InvalidOperationException("Stack is empty.");

            // The empty-stack check runs first, so popping an empty stack always reports that
            // error.
            if (isChangingScene)
                throw new InvalidOperationException("A push or pop task is already in progress.");
            try
            {
                isChangingScene = true;

                // Remove current scene.
                var scene = scenes[0];
                // The scene is removed before its callbacks run, so inside them CurrentScene is
                // already the scene below.
                scenes.RemoveAt(0);
                scene.UnloadContent();

                PreviousScene = scene;
                scene.Deactivate();

                // Reset input to avoid scene jumps with enter button.
                InputEngine.Reset();
                // The visible list is rebuilt at the end of the next Update, not here.
                invalidateVisibleScenes = true;

                // Pop sound if scene is owner and does not keep previous scene alive.
                if (PreviousScene == soundOwnerScene && !PreviousScene.SceneSettings.HasFlag(SceneSettings.KeepPreviousScenesAlive))
                {
                    SoundEngine.ResumeSounds();
                    soundOwnerScene = null;
                }

                // Pop music, if last scene pauses it.
                if (PreviousScene == musicOwnerScene && PreviousScene.SceneSettings.HasFlag(SceneSettings.PauseMusic))
                {
                    SoundEngine.ResumeMusic();
                    musicOwnerScene = null;
                }

                // Initialize current scene.
                CurrentScene?.Activate();

                return scene;
            }
            finally
            {
                // Runs even if a scene callback throws, so later pushes and pops are not blocked.
                isChangingScene = false;
            }
        }

        /// <summary>
        /// Determines whether the specified scene is pushed and pops all pushed scenes.
        /// </summary>
        /// <param name="target">The scene.</param>
        public void PopScenesUntil(Scene target)
        {
            // If the target is not pushed, or is null, every scene is popped. The target itself
            // stays on the stack.
            while (CurrentScene != null)
            {
                if (CurrentScene == target)
                    break;
                PopScene();
            }
        }

        /// <summary>
        /// Pushes a new scene.
        /// </summary>
        /// <param name="scene">The scene.</param>
        /// <exception cref="ArgumentNullException">
        /// @scene is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// Scene is already in stack.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// A push or pop task is already in progress.
        /// </exception>
        public void PushScene(Scene scene)
        {
            if (scene == null)
                throw new ArgumentNullException("scene");
            if (scenes.Contains(scene))
                throw new ArgumentException("Scene is already in stack.");

            if (isChangingScene)
                throw new InvalidOperationException("A push or pop task is already in progress.");
            try
            {
                isChangingScene = true;

                // Push sound if scene is not background.
                if (scenes.Count > 0)
                {
                    // Only the first such scene becomes the owner, so a nested push does not pause
                    // sounds a second time.
                    if (!scene.SceneSettings.HasFlag(SceneSettings.KeepPreviousScenesAlive) && soundOwnerScene == null)
                    {
                        soundOwnerScene = scene;
                        SoundEngine.PauseSounds();
                        InputEngine.StopVibration();
                    }

                    // Push music if scene pauses it.
                    if (scene.SceneSettings.HasFlag(SceneSettings.PauseMusic) && musicOwnerScene == null)
                    {
                        musicOwnerScene = scene;
                        SoundEngine.PauseMusic();
                    }
                }

                // Deactivate current scene and insert new scene at the start.
                PreviousScene = CurrentScene;
                // PreviousScene is captured before the insert, because CurrentScene reads index 0.
                scenes.Insert(0, scene);
                PreviousScene?.Deactivate();
                
                // Initialize new scene.
                scene.Activate();
                // Order is Activate, Initialize, then LoadContent. A scene popped earlier is back
                // in the Unloaded state, so pushing it again re-initializes it.
                scene.Initialize();
                scene.LoadContent();
                // This takes effect in the next Update, after that frame's scene updates.
                invalidateVisibleScenes = true;
            }
            finally
            {
                isChangingScene = false;
            }
        }

        /// <summary>
        /// Switches the view port to full screen.
        /// Use view port adapter to set resolution.
        /// </summary>
        public void SwitchToFullScreen()
        {
            if (Graphics == null)
                throw new InvalidOperationException("GraphicsDeviceManager not initialized.");

            // Set screen width and height.
            ScreenWidth = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
            ScreenHeight = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;

            Graphics.PreferredBackBufferWidth = ScreenWidth;
            Graphics.PreferredBackBufferHeight = ScreenHeight;
            Graphics.IsFullScreen = true;
            Graphics.ApplyChanges();

            ViewportAdapter.ChangeScreenSize(ScreenWidth, ScreenHeight);
            // The render targets are recreated because their size follows the viewport, which has
            // just changed.
            RenderTargets = CreateRenderTargetChain();
        }

        /// <summary>
        /// Switches the view port to a windowed mode with the specified resolution.
        /// Use view port adapter to set resolution.
        /// </summary>
        /// <param name="displayMode">The display mode.</param>
        public void SwitchToWindowedMode(DisplayMode displayMode)
        {
            if (Graphics == null)
                throw new InvalidOperationException("GraphicsDeviceManager not initialized.");
            if (displayMode == null)
                throw new ArgumentNullException("displayMode");

            // Set screen width and height.
            ScreenWidth = displayMode.Width;
            ScreenHeight = displayMode.Height;

            Graphics.PreferredBackBufferWidth = ScreenWidth;
            Graphics.PreferredBackBufferHeight = ScreenHeight;
            Graphics.IsFullScreen = false;
            Graphics.ApplyChanges();

            ViewportAdapter.ChangeScreenSize(ScreenWidth, ScreenHeight);
            // Recreated for the same reason as in full screen mode; the previous chain is
            // replaced.
            RenderTargets = CreateRenderTargetChain();
        }

        #endregion
    }
}
