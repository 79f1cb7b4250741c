using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches
{
    /// <summary>
    /// Serves as the base class for a scene that has a splash image.
    /// </summary>
    public abstract class SplashScene : Scene
    {
        /// <summary>
        /// Counts down StartDelay; it stays at or above zero until Start runs, then goes negative
        /// for good.
        /// </summary>
        private int startDelayCooldown;
        private readonly TinyTimer timer = new TinyTimer();

        #region Properties

        /// <summary>
        /// Gets or sets the duration, in milliseconds, of fade-in/fade-out screen transition (1000 for 1 second by default).<br />
        /// </summary>
        public int FadeDuration { get; set; } = 1000;

        /// <summary>
        /// Gets or sets the duration, in milliseconds, this scene will stay before transition to another scene (infinite by default).
        /// </summary>
        public int Duration { get; set; }
        /// <summary>
        /// Returns true if this scene has started; otherwise, false.
        /// </summary>
        public bool HasStarted { get; private set; }
        /// <summary>
        /// Returns true if this scene is going to transition to another scene; otherwise, false.
        /// </summary>
        public bool MovingToNextScene { get; private set; }
        /// <summary>
        /// Gets or sets the scene to be pushed to scene history for next transition.
        /// </summary>
        public Scene NextScene { get; set; }
        /// <summary>
        /// Gets or sets the start delay, in milliseconds, before this screen starts (0 by default).
        /// </summary>
        public int StartDelay { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of SplashScene.
        /// </summary>
        protected SplashScene() : base(SceneSettings.NoInput)
        {
            ScreenTransition = new FadeTransition() { TweenStyle = TweenStyle.CubicEaseIn };
        }

        #endregion

        private void SetNextScene()
        {
            // Replaces this scene with NextScene in the stack rather than stacking it on top.
            TinyGame.Instance.PopScene();
            TinyGame.Instance.PushScene(NextScene);
        }

        private void Start()
        {
            HasStarted = true;
            ScreenTransition.Start(TransitionMode.Out, FadeDuration);

            // A Duration of zero or less means no timer, so the scene stays until GoToNextScene is
            // called.
            if (Duration > 0)
            {
                timer.Start(Duration, GoToNextScene);
            }

            OnStart();
        }

        /// <summary>
        /// Goes to next scene.
        /// </summary>
        protected void GoToNextScene()
        {
            GoToNextScene(TransitionAudioBehaviors.None);
        }

        /// <summary>
        /// Goes to next scene.
        /// </summary>
        /// <param name="audioBehaviors">The audio behaviors to be applied during transition.</param>
        protected void GoToNextScene(TransitionAudioBehaviors audioBehaviors)
        {
            MovingToNextScene = true;
            // The scene is swapped only once the fade-in has fully covered the screen.
            ScreenTransition.Start(TransitionMode.In, FadeDuration, audioBehaviors, SetNextScene);
        }

        /// <inheritdoc/>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            HasStarted = false;
            MovingToNextScene = false;
            // A zero-length fade-in makes the screen start fully covered, so the later fade-out
            // reveals it.
            ScreenTransition.Start(TransitionMode.In, 0);
            // Negative StartDelay values are clamped to zero; with zero, Start still waits for the
            // first update.
            startDelayCooldown = MathHelper.Max(0, StartDelay);
        }

        /// <summary>
        /// Invoked when the scene has already started.
        /// </summary>
        protected virtual void OnStart()
        {
        }

        /// <inheritdoc/>
        protected override void OnUpdate(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            // Until Start runs, the Duration timer is not updated.
            if (startDelayCooldown >= 0)
            {
                startDelayCooldown -= gameTime.ElapsedGameTime.Milliseconds;

                if (startDelayCooldown < 0)
                {
                    Start();
                }
                return;
            }
            timer.Update(gameTime);
        }
    }
}
