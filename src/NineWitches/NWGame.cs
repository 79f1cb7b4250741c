/*
 * Sets up and runs the game on top of TinyGame, and holds the process-wide state that other code
 * reaches through static members. The constructor checks the platform bridges and sets engine
 * settings. Initialize then registers songs, input bindings, language packages, atlases and menu
 * sounds, applies the saved display mode and pushes the first splash scene, whose NextScene links
 * lead on to the press-to-start screen. Each Update picks the active input device before the base
 * update runs. Draw scales the finished frame to the window. Static helpers create, replace and
 * close the single NWSession, and every replacement disposes the previous one.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NineWitches.Menus;
using NineWitches.UI;
using SylaTo;
using TinyEngine;

namespace NineWitches
{
    /// <summary>
    /// Static members hold the shared atlases, cameras, shaders, session and menu sounds, and
    /// Instance points at the one running game. They are usable only after the constructor and
    /// Initialize have run.
    /// </summary>
    public class NWGame : TinyGame
    {
        /// <summary>
        /// Both bridges are checked first because later lines, such as the keyboard setting, read
        /// GameBridge without a null check. A missing bridge stops construction with an
        /// InvalidOperationException.
        /// </summary>
        public NWGame() : base("Content", GameConfig.BaseWidth, GameConfig.BaseHeight)
        {
            GameConfig.CommitHash = "17ceb0226";
            if (PlatformBridge.IOBridge == null)
                throw new InvalidOperationException("No IOBridge available.");
            if (PlatformBridge.GameBridge == null)
                throw new InvalidOperationException("No GameBridge available.");

            TextRepository.EncryptionKey = "TEXT_ENCRYPTION_KEY";

            // Fixed time step keeps Update on a steady interval, which the millisecond-based
            // timers set below depend on.
            IsMouseVisible = false;
            IsFixedTimeStep = true;
            FloatingPointPrecision = 1;

            SoundEngine.FXPath = PathInfo.SFX;
            SoundEngine.MusicPath = PathInfo.Music;
            SoundEngine.VoicePath = PathInfo.SFX;
            TextTypingSettings.TypingSpeed = 20;


            // Ignore keyboard events on consoles
            InputEngine.IgnoreKeyboard = !PlatformBridge.GameBridge.CanUseKeyboard;


            // Auto save every 3 minutes
            GameSession.AutoSaveInterval = 3 * 60 * 1000;


            Instance = this;
            // Resizing the window invalidates the UI camera and the current room camera so they
            // are recomputed at the new client size.
            Window.ClientSizeChanged += Window_ClientSizeChanged;
        }

        private void Window_ClientSizeChanged(object sender, EventArgs e)
        {
            // Both calls are null-conditional because the window can resize before Initialize
            // creates UICamera, or while no session exists.
            UICamera?.Invalidate();
            Session?.RoomCamera?.Invalidate();
        }
        
        
        /// <summary>
        /// Must run after InitializeLanguagePackages, because UpdateGameLogoImage asks
        /// LocalizationHelper for localized images.
        /// </summary>
        void InitializeAtlases()
        {
            EnvironmentAtlas = new EnvironmentAtlas(Content);
            CharactersAtlas = new Atlas(Content, PathInfo.EncodeAtlasPath("Characters"), true);
            MenuAtlas = new MenuAtlas(Content);
            PropsAtlas = new Atlas(Content, PathInfo.EncodeAtlasPath("Props"), true);
            UIAtlas = new UIAtlas(Content);
            UpdateGameLogoImage();
        }
        
        /// <summary>
        /// Maps each GameInputBinding to a gamepad button, a primary key and a secondary key,
        /// stored in InputEngine under the enum's name. GetInputBinding looks bindings up by that
        /// same name. Several bindings share a button or key, for example Back, Close and
        /// ClosePopup all use B and Q. Which one responds depends on the code that queries it.
        /// </summary>
        static void InitializeInputBindings()
        {
            // The local helper exists only to turn the enum into its string name. A null button
            // and Buttons.None are passed to InputEngine unchanged.
            void AddInputBinding(GameInputBinding binding, Buttons? button, Keys key, Keys secondaryKey)
                => InputEngine.AddBinding(binding.ToString(), button, key, secondaryKey);
            
            AddInputBinding(GameInputBinding.Back, Buttons.B, Keys.Q, Keys.None);
            AddInputBinding(GameInputBinding.Close, Buttons.B, Keys.Q, Keys.None);
            AddInputBinding(GameInputBinding.ClosePopup, Buttons.B, Keys.Q, Keys.None);
            AddInputBinding(GameInputBinding.CloseSpeechBubble, Buttons.A, Keys.Enter, Keys.None);
            AddInputBinding(GameInputBinding.Continue, Buttons.A, Keys.Enter, Keys.None);
            AddInputBinding(GameInputBinding.Interact, Buttons.A, Keys.Enter, Keys.None);
            // Move, MenuNavigation and OptionMenuNavigation are registered with no button and no
            // key, so they only reserve the name.
            AddInputBinding(GameInputBinding.Move, Buttons.None, Keys.None, Keys.None);
            AddInputBinding(GameInputBinding.NextCharacter, Buttons.None, Keys.LeftControl, Keys.RightControl);
            AddInputBinding(GameInputBinding.PreviousCharacter, Buttons.None, Keys.LeftControl, Keys.RightControl);
            AddInputBinding(GameInputBinding.SwitchCharacter, null, Keys.None, Keys.None);
            AddInputBinding(GameInputBinding.SignInPrompt, Buttons.Y, Keys.Y, Keys.None);
            
            AddInputBinding(GameInputBinding.KeyboardMoveAvatarUp, Buttons.None, Keys.W, Keys.None);
            AddInputBinding(GameInputBinding.KeyboardMoveAvatarRight, Buttons.None, Keys.D, Keys.None);
            AddInputBinding(GameInputBinding.KeyboardMoveAvatarDown, Buttons.None, Keys.S, Keys.None);
            AddInputBinding(GameInputBinding.KeyboardMoveAvatarLeft, Buttons.None, Keys.A, Keys.None);
            
            AddInputBinding(GameInputBinding.KeyboardArrowUp, Buttons.None, Keys.Up, Keys.None);
            AddInputBinding(GameInputBinding.KeyboardArrowRight, Buttons.None, Keys.Right, Keys.None);
            AddInputBinding(GameInputBinding.KeyboardArrowDown, Buttons.None, Keys.Down, Keys.None);
            AddInputBinding(GameInputBinding.KeyboardArrowLeft, Buttons.None, Keys.Left, Keys.None);

            AddInputBinding(GameInputBinding.MessageBoxAccept, Buttons.A, Keys.Enter, Keys.None);
            AddInputBinding(GameInputBinding.MessageBoxCancel, Buttons.B, Keys.Escape, Keys.None);

            AddInputBinding(GameInputBinding.OpenJournal, Buttons.RightShoulder, Keys.Tab, Keys.None);
            AddInputBinding(GameInputBinding.PreviousJournalPage, Buttons.LeftTrigger, Keys.Left, Keys.None);
            AddInputBinding(GameInputBinding.NextJournalPage, Buttons.RightTrigger, Keys.Right, Keys.None);
            
            // The avatar commands follow a fixed face-button to arrow-key pattern: A is Down, B is
            // Right, X is Left and Y is Up. Actions that share a button therefore also share a
            // key.
            AddInputBinding(GameInputBinding.AvatarEmptyCommandA, Buttons.A, Keys.Down, Keys.None);
            AddInputBinding(GameInputBinding.AvatarEmptyCommandB, Buttons.B, Keys.Right, Keys.None);
            AddInputBinding(GameInputBinding.AvatarEmptyCommandX, Buttons.X, Keys.Left, Keys.None);
            AddInputBinding(GameInputBinding.AvatarEmptyCommandY, Buttons.Y, Keys.Up, Keys.None);
            AddInputBinding(GameInputBinding.AvatarEnter, Buttons.A, Keys.Down, Keys.None);
            AddInputBinding(GameInputBinding.AvatarEnterTrance, Buttons.B, Keys.Right, Keys.None);
            AddInputBinding(GameInputBinding.AvatarExitTrance, Buttons.B, Keys.Right, Keys.None);
            AddInputBinding(GameInputBinding.AvatarInventory, Buttons.Y, Keys.Up, Keys.None);
            AddInputBinding(GameInputBinding.AvatarLookAt, Buttons.X, Keys.Left, Keys.None);
            AddInputBinding(GameInputBinding.AvatarSomersault, Buttons.Y, Keys.Up, Keys.None);
            AddInputBinding(GameInputBinding.AvatarPerception, Buttons.Y, Keys.Up, Keys.None);
            AddInputBinding(GameInputBinding.AvatarPlantThought, Buttons.A, Keys.Down, Keys.None);
            AddInputBinding(GameInputBinding.AvatarTalk, Buttons.A, Keys.Down, Keys.None);
            AddInputBinding(GameInputBinding.AvatarUse, Buttons.A, Keys.Down, Keys.None);
            AddInputBinding(GameInputBinding.AvatarUseItem, Buttons.B, Keys.Right, Keys.None);
            AddInputBinding(GameInputBinding.AvatarSlash, Buttons.B, Keys.Right, Keys.None);
            AddInputBinding(GameInputBinding.AvatarShoot, Buttons.B, Keys.Right, Keys.None);
            
            AddInputBinding(GameInputBinding.ExamineInventoryObject, Buttons.X, Keys.Up, Keys.None);
            AddInputBinding(GameInputBinding.NextInventoryObject, Buttons.DPadRight, Keys.Right, Keys.None);
            AddInputBinding(GameInputBinding.PreviousInventoryObject, Buttons.DPadLeft, Keys.Left, Keys.None);
            AddInputBinding(GameInputBinding.UseInventoryObject, Buttons.A, Keys.Down, Keys.None);
            
            AddInputBinding(GameInputBinding.Menu, Buttons.Start, Keys.Escape, Keys.None);
            AddInputBinding(GameInputBinding.MenuNavigation, Buttons.None, Keys.None, Keys.None);
            AddInputBinding(GameInputBinding.MenuAccept, Buttons.A, Keys.Enter, Keys.None);
            AddInputBinding(GameInputBinding.MenuBack, Buttons.B, Keys.Escape, Keys.None);
            AddInputBinding(GameInputBinding.MenuOptionUp, Buttons.DPadUp, Keys.Up, Keys.None);
            AddInputBinding(GameInputBinding.MenuOptionDown, Buttons.DPadDown, Keys.Down, Keys.None);
            AddInputBinding(GameInputBinding.MenuOptionLeft, Buttons.DPadLeft, Keys.Left, Keys.None);
            AddInputBinding(GameInputBinding.MenuOptionRight, Buttons.DPadRight, Keys.Right, Keys.None);
            AddInputBinding(GameInputBinding.MenuSelectOption, Buttons.A, Keys.Enter, Keys.None);
            AddInputBinding(GameInputBinding.MenuSelectSaveSlot, Buttons.A, Keys.Enter, Keys.None);
            AddInputBinding(GameInputBinding.MenuNextButtonValue, Buttons.DPadRight, Keys.Right, Keys.None);
            AddInputBinding(GameInputBinding.MenuPreviousButtonValue, Buttons.DPadLeft, Keys.Left, Keys.None);

            AddInputBinding(GameInputBinding.PreviousDevice, Buttons.LeftShoulder, Keys.Left, Keys.None);
            AddInputBinding(GameInputBinding.NextDevice, Buttons.RightShoulder, Keys.Right, Keys.None);
            AddInputBinding(GameInputBinding.PreviousOption, Buttons.DPadUp, Keys.Up, Keys.None);
            AddInputBinding(GameInputBinding.NextOption, Buttons.DPadDown, Keys.Down, Keys.None);
            AddInputBinding(GameInputBinding.SelectOption, Buttons.A, Keys.Enter, Keys.None);
            AddInputBinding(GameInputBinding.OptionMenuNavigation, Buttons.None, Keys.None, Keys.None);
            
            AddInputBinding(GameInputBinding.Dial, Buttons.A, Keys.Enter, Keys.None);
            AddInputBinding(GameInputBinding.MoveNumberCW, null, Keys.Left, Keys.None);
            AddInputBinding(GameInputBinding.MoveNumberCCW, null, Keys.Right, Keys.None);
            AddInputBinding(GameInputBinding.SelectNumber, null, Keys.None, Keys.None);
            AddInputBinding(GameInputBinding.HangUp, Buttons.B, Keys.Q, Keys.None);
        }

        /// <summary>
        /// Registers one language package per available tag and subscribes to TextRepository.Loaded
        /// so fonts and images follow each language change. The handler is static, so it does not
        /// depend on the instance.
        /// </summary>
        private static void InitializeLanguagePackages()
        {
            static string EncodePath(string fileName)
            {
                var filePath = Path.Combine(PathInfo.Text, fileName);
                return filePath;
            }

            var availableLanguageTags = LocalizationHelper.GetAvailableLanguageTags();
            for (var i = 0; i < availableLanguageTags.Length; i++)
            {
                var languageTag = availableLanguageTags[i];
                // The tag is lowercased with the invariant culture and given the package
                // extension. For example, "zh-CN" becomes "zh-cn" plus
                // LanguagePackage.DefaultExtension, and the result is placed under PathInfo.Text.
                var fileName = Path.ChangeExtension(languageTag.ToLower(CultureInfo.InvariantCulture), LanguagePackage.DefaultExtension);
                LanguagePackage.Add(languageTag, EncodePath(fileName));
            }

            TextRepository.Loaded += OnTextRepositoryLoaded;
        }

        /// <summary>
        /// Fills menuSounds so that slot i holds the cue for the i-th name in Enum.GetNames.
        /// Playback indexes the array by (int)soundName, so MenuSoundName values must run 0, 1, 2
        /// and so on with no gaps. Otherwise a sound would play the wrong cue or go out of range.
        /// </summary>
        void InitializeMenuSounds()
        {
            var menuSoundNames = Enum.GetNames(typeof(MenuSoundName));
            for (var i = 0; i < menuSoundNames.Length; i++)
            {
                var name = menuSoundNames[i];
                // Each cue is created with a capacity argument of 2, one cue per menu sound name.
                var cue = new SoundCue(Content, name, SoundCategory.FX, 2);
                menuSounds[i] = cue;
            }
        }

        /// <summary>
        /// Registers every SongName with the sound engine by its enum name, then adds
        /// "TheOutskirts" as a former name of Sundae.
        /// </summary>
        private static void InitializeSongs()
        {
            var songNames = Enum.GetNames(typeof(SongName));
            for (var i = 0; i < songNames.Length; i++)
            {
                var songName = songNames[i];
                SoundEngine.RegisterSong(songName);
            }

            SoundEngine.RegisterSongFormerName(nameof(SongName.Sundae), "TheOutskirts");
        }
        
        /// <summary>
        /// Runs each time a language finishes loading. It picks the font set for the tag, rebuilds
        /// the abbreviation list and refreshes anything that shows localized text or images.
        /// </summary>
        private static void OnTextRepositoryLoaded()
        {
            var languagePackage = TextRepository.LanguagePackage;
            // Both Chinese tags share one font set. Any tag not listed here, including an
            // unexpected one, falls back to the default set.
            if (languagePackage.LanguageTag == "zh-CN" || languagePackage.LanguageTag == "zh-TW")
                SpriteFonts.LoadChineseSet();
            else if (languagePackage.LanguageTag == "jp-JP")
                SpriteFonts.LoadJapaneseSet();
            else
                SpriteFonts.LoadDefaultSet();

            // The list is cleared first so a language switch does not keep the previous language's
            // entries. If the key is missing, the list stays empty.
            TextSprite.Abbreviations.Clear();
            var abbreviations = TextRepository.GetValue("Languages.Abbreviations");
            if (abbreviations != null)
            {
                // The value is split on '|'. For example, "Mr.|Dr." adds the two entries "Mr." and
                // "Dr.".
                var tokens = abbreviations.Split('|');
                foreach (var t in tokens)
                    TextSprite.Abbreviations.Add(t);
            }

            Instance?.UpdateGameLogoImage();
            Instance.CurrentScene?.Invalidate();

            // Menu buttons are invalidated last, after the new fonts and text are in place.
            UIMenuOption.InvalidateButtons();
        }

        /// <summary>
        /// Called at the start of every Update, so ActiveDevice is always decided before scenes
        /// handle input.
        /// </summary>
        private void UpdateInput()
        {
            if (PlatformBridge.GameBridge.CanDetectControllerDisconnection)
            {
                // On platforms that can detect controller disconnection, the gamepad is always the
                // active device. The disconnection screen is pushed only when a scene exists and
                // accepts input.
                ActiveDevice = InputDevice.Gamepad; 
                if (CurrentScene == null || CurrentScene.SceneSettings.HasFlag(SceneSettings.NoInput))
                    return;

                // The type check stops a second ControllerDisconnectedScene from being pushed
                // every frame while the first one is still current.
                if (!IsPlayerGamePadConnected && !(CurrentScene is ControllerDisconnectedScene))
                    PushScene(new ControllerDisconnectedScene());
            }
            else
            {
                // On other platforms, the device is re-chosen every frame. It is Gamepad while the
                // pad for PlayerIndex reports connected, and Keyboard otherwise.
                ActiveDevice = GamePad.GetCapabilities(PlayerIndex).IsConnected
                    ? InputDevice.Gamepad
                    : InputDevice.Keyboard;
            }
        }

        void UpdateGameLogoImage()
        {
            GameLogoImage = LocalizationHelper.GetGameLogoImage();
            PrologueImage = LocalizationHelper.GetPrologueImage();
        }

        /// <summary>
        /// Order matters here. base.Initialize comes first, then the registries, then
        /// UserSettings.Load, which must run before the display mode is chosen from the Fullscreen
        /// setting.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            InitializeSongs();
            InitializeInputBindings();
            InitializeLanguagePackages();
            InitializeAtlases();
            InitializeMenuSounds();

            UserSettings.Load();
            
            // Windowed mode is used only if the settings ask for it and a suitable display mode
            // exists. Every other case falls through to full screen.
            var switchedToWindowedMode = false;
            if (!UserSettings.Fullscreen)
            {
                var displayMode = GetDisplayModeForWindowedMode();
                if (displayMode != null)
                {
                    SwitchToWindowedMode(displayMode);
                    switchedToWindowedMode = true;
                }
            }

            if (!switchedToWindowedMode)
            {
                // full screen
                SwitchToFullScreen();
            }

            PlatformBridge.AchievementsBridge.Initialize();

            prohibitionIcon = new UIProhibitionIcon();
            UICamera = new Camera(GameConfig.BaseWidth, GameConfig.BaseHeight);
            Shaders = new ShaderInfo(Content);
            // Input state is reset after all bindings are registered and before the first scene
            // runs.
            InputEngine.Reset();

            var publisherScene = new SplashVideoScene("Publisher");
            var developerScene = new SplashVideoScene("Developer");
            var pressToStartScene = new PressToStartScene();
            
            // Only publisherScene is pushed. The rest of the chain is reached through NextScene:
            // publisher, then developer, then gamepad advice, then press to start.
            publisherScene.NextScene = developerScene;
            var gamePadAdviceScene = new GamePadAdviceScene {Duration = 3600, StartDelay = 500};
            gamePadAdviceScene.NextScene = pressToStartScene;
            developerScene.NextScene = gamePadAdviceScene;

            PushScene(publisherScene);
        }

        // To preserve the pixel perfect visual, ouput graphics to an intermediate render target
        // and then expands it linearly to match the current viewport.
        // So that we can restore the small pixel art intent.
        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            if (OttoMode)
            {
                // In OttoMode the finished frame is drawn through the GrayScale shader. Otherwise
                // no effect is used.
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, Shaders.GrayScale);
            }
            else
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, null);
            }

            // BlendState.Opaque is used because the render target replaces the whole destination.
            // It is stretched to ViewportAdapter.DestinationRectangle and tinted White, so the
            // colours stay unchanged.
            SpriteBatch.Draw(RenderTargets.CurrentTarget, ViewportAdapter.DestinationRectangle, Color.White);
            SpriteBatch.End();
        }

        protected override void OnDraw(GameTime gameTime)
        {
            // The prohibition icon is drawn on every frame through this hook. Show only changes
            // whether it appears.
            prohibitionIcon.Draw(gameTime);
        }

        protected override void Update(GameTime gameTime)
        {
            // The order matters: the input device is chosen first, then the UI camera and icon are
            // updated, and only then do scenes run in base.Update.
            UpdateInput();
            UICamera.Update(gameTime);
            prohibitionIcon.Update(gameTime);
            base.Update(gameTime);
        }

        public InputDevice ActiveDevice { get; private set; }

        private static String activeUser;
        public static event EventHandler ActiveUserChanged;
        /// <summary>
        /// Setting the same value again raises nothing. A real change updates the field and then
        /// raises ActiveUserChanged with a null sender, because the event is static.
        /// </summary>
        public static string ActiveUser
        {
            get => activeUser;
            set
            {
                if (value != activeUser)
                {
                    activeUser = value;
                    ActiveUserChanged?.Invoke(null, EventArgs.Empty);
                }
            }
        }

        public static Atlas CharactersAtlas { get; private set; }

        /// <summary>
        /// Does nothing when no session exists. Otherwise it pops the session's scene and disposes
        /// it, and the Session setter then clears the field.
        /// </summary>
        public static void CloseSession()
        {
            if (Session == null)
                return;

            Session.PopScene();
            Session.Dispose();
            Session = null;
        }

        public static EnvironmentAtlas EnvironmentAtlas { get; private set; }
        
        public AtlasImage GameLogoImage { get; private set; }

        /// <summary>
        /// Picks the first supported mode whose aspect ratio, rounded to one decimal, matches the
        /// desktop and whose width is under 75% of the desktop width. For example, on a 1920x1080
        /// desktop the limit is 1440 and the ratio rounds to 1.8, so a 1280x720 mode qualifies.
        /// "First" follows the adapter's enumeration order.
        /// </summary>
        public DisplayMode GetDisplayModeForWindowedMode()
        {
            var maxWidth = GraphicsDevice.DisplayMode.Width * 0.75f;
            var aspectRatio = GameHelper.Round(TinyGame.Instance.GraphicsDevice.DisplayMode.AspectRatio, 1);
            foreach (var mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
            {
                if (GameHelper.Round(mode.AspectRatio, 1) != aspectRatio)
                    continue;

                if (mode.Width >= maxWidth)
                    continue;

                return mode;
            }

            // fallback if there is no desktop image high resoluation. this may cause bad quality graphics.
            foreach (var mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
            {
                // The fallback takes the first mode whose ratio rounds to 1.6, such as 1280x800,
                // with no width limit. If there is none, the method returns null and Initialize
                // switches to full screen.
                if (GameHelper.Round(mode.AspectRatio, 1) != 1.6f)
                    continue;

                return mode;
            }

            // if all failed
            return null;
        }

        public static InputBinding GetInputBinding(GameInputBinding binding) => InputEngine.GetBinding(binding.ToString());

        /// <summary>
        /// Returns null when the slot holds no cue. Otherwise PopInstance takes an instance from
        /// that cue.
        /// </summary>
        public static SoundCueInstance GetMenuSoundInstance(MenuSoundName soundName) => menuSounds[(int)soundName]?.PopInstance();

        public static NWGame Instance { get; private set; }

        public static bool IsPlayerGamePadConnected => GamePad.GetCapabilities(PlayerIndex).IsConnected;

        /// <summary>
        /// Assigning Session disposes any existing session before the new one loads the save file.
        /// </summary>
        public static void LoadSession(string saveFileName)
        {
            Session = new NWSession();
            Session.Load(saveFileName);
        }

        public static MenuAtlas MenuAtlas { get; private set; }

        public static void NewSession()
        {
            Session = new NWSession();
            Session.New();
        }

        public static bool OttoMode { get; set; }

        public static void PlayMenuSound(MenuSoundName soundName) => PlayMenuSound(soundName, false);

        /// <summary>
        /// Only MenuNavigation with allowFart set can be swapped. It becomes MenuButtonFart when
        /// DiceBag.Dice10.Roll() returns 1.
        /// </summary>
        public static void PlayMenuSound(MenuSoundName soundName, bool allowFart)
        {
            if (soundName == MenuSoundName.MenuNavigation && allowFart)
            {
                if (DiceBag.Dice10.Roll() == 1)
                    soundName = MenuSoundName.MenuButtonFart;
            }
            menuSounds[(int)soundName]?.Play();
        }

        public static Microsoft.Xna.Framework.PlayerIndex PlayerIndex { get; set; } = 0;

        public AtlasImage PrologueImage { get; private set; }

        public static Atlas PropsAtlas { get; private set; }

        /// <summary>
        /// Does nothing without an active session. Otherwise it closes the session, clears every
        /// scene, loads the save file into a fresh session, then pushes and runs that session's
        /// scene.
        /// </summary>
        public static void RestartSession(string saveFileName)
        {
            if (Session == null)
                return;

            CloseSession();

            Instance.ClearScenes();

            LoadSession(saveFileName);
            Session.PushScene();
            Session.Run();
        }

        /// <summary>
        /// Does nothing without an active session. After closing the session and clearing scenes,
        /// exit code 0 leads to the main title screen, and any other code leads to the
        /// press-to-start screen.
        /// </summary>
        public static void ReturnToMainMenu(int exitCode)
        {
            if (Session == null)
                return;

            CloseSession();

            Instance.ClearScenes();

            if (exitCode == 0)
            {
                var titleScene = new MainTitleScene();
                titleScene.PushScene();
            }
            else
            {
                var pressToStartScene = new PressToStartScene();
                pressToStartScene.PushScene();
            }
        }
        
        private static NWSession session;
        public static NWSession Session
        {
            get => session;

            // Assigning the same instance does nothing. A different value, including null,
            // disposes the old session before it is replaced.
            private set
            {
                if (!ReferenceEquals(value, session))
                {
                    session?.Dispose();
                    session = value;
                }
            }
        }

        public static ShaderInfo Shaders { get; private set; }

        public void ShowProhibitionIcon() => prohibitionIcon.Show();

        /// <summary>
        /// Calls Stop on every slot, so it relies on InitializeMenuSounds having filled the array.
        /// </summary>
        public static void StopMenuSounds()
        {
            foreach (SoundCue sound in menuSounds)
                sound.Stop();
        }

        /// <summary>
        /// Sized by the number of MenuSoundName names, so it has exactly one slot per enum member.
        /// It is indexed by the enum's integer value.
        /// </summary>
        readonly static SoundCue[] menuSounds = new SoundCue[Enum.GetNames(typeof(MenuSoundName)).Length];

        public static UIAtlas UIAtlas { get; private set; }

        public static Camera UICamera { get; private set; }

        /// <summary>
        /// Created in Initialize. It is updated in Update and drawn in OnDraw on every frame, and
        /// ShowProhibitionIcon makes it appear.
        /// </summary>
        UIProhibitionIcon prohibitionIcon;
    }
}
