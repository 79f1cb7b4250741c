/*
 * Runs the game's button-driven menu as a set of UIMenuGroup pages and switches between them by
 * setting CurrentMenuGroup through SelectMenu. The pages are a root for when no session exists, a
 * root for a running session, and settings, game, video and audio subpages. HandleInput sends back
 * or menu presses to the current group's Close, and the close callback given to each group at
 * construction decides where that goes. Other presses move the selection, change values on
 * IValueChanger buttons or press the selected button. Prepare must run before the menu is shown:
 * it lays out the logo and the menu for the Main or Pause style, then picks the right root.
 * Position changes and page switches call Invalidate, and OnInvalidate pushes the position into
 * the current group.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NineWitches.UI.Menu;
using System;
using SylaTo;
using TinyEngine;

namespace NineWitches.UI
{
    // Inside the namespace, so these bridge properties win over the bridge types of the same name from SylaTo.
    using static SylaTo.PlatformBridge;

    /// <summary>
    /// Represents the main game menu.
    /// </summary>
    internal sealed class UIMenu : UIComponent, IInputHandler
    {
        /// <summary>
        /// These bindings are static, so they are resolved once for the type and shared by every
        /// menu instance.
        /// </summary>
        private static readonly InputBinding backBinding = NWGame.GetInputBinding(GameInputBinding.Back);
        private static readonly InputBinding menuBinding = NWGame.GetInputBinding(GameInputBinding.Menu);
        private static readonly InputBinding nextButton = NWGame.GetInputBinding(GameInputBinding.MenuOptionDown);
        private static readonly InputBinding nextButtonValue = NWGame.GetInputBinding(GameInputBinding.MenuNextButtonValue);
        private static readonly InputBinding previousButton = NWGame.GetInputBinding(GameInputBinding.MenuOptionUp);
        private static readonly InputBinding previousButtonValue = NWGame.GetInputBinding(GameInputBinding.MenuPreviousButtonValue);
        private static readonly InputBinding selectButton = NWGame.GetInputBinding(GameInputBinding.MenuSelectOption);
        /// <summary>
        /// This background is drawn only when Style is Pause.
        /// </summary>
        private readonly ImageSprite back = new ImageSprite(NWGame.MenuAtlas.PauseMenuBackground);
        private readonly UIMenuGroup audioMenu;
        private readonly UIMenuGroup gameMenu;
        /// <summary>
        /// This initial placement is replaced in Prepare for both styles.
        /// </summary>
        private readonly ImageSprite logo = new ImageSprite(NWGame.MenuAtlas.GameLogo)
        {
            PivotOrigin = RectanglePoint.Middle,
            Position = new Vector2(80f, 30f)
        };
        private readonly UIMenuGroup root;
        private readonly UIMenuGroup rootInSession;
        private readonly UIMenuGroup settingsMenu;
        /// <summary>
        /// The left stick is read as four directional buttons. Update must be called every frame
        /// (OnUpdate does this) for IsUp, IsDown, IsLeft and IsRight to follow the stick.
        /// </summary>
        private readonly StickAnalogButton stickButton = new StickAnalogButton(AnalogButtonSide.Left)
        {
            AutoRepeatRate = 250
        };
        /// <summary>
        /// This stays null unless the WindowedMode option is set. The only way to reach it is a
        /// settings button added under that same flag.
        /// </summary>
        private readonly UIMenuGroup videoMenu;
        private Vector2 position;

        /// <summary>
        /// A null scene throws. The Main style adds a language button to settings and credits to
        /// the game page, while the Pause style adds combat difficulty instead.
        /// </summary>
        public UIMenu(Scene scene, MenuStyle style)
        {
            Scene = scene ?? throw new ArgumentNullException(nameof(scene));
            Style = style;

            #region Main menu

            // The main root gets no close callback. The in-session root below closes by resuming
            // play.
            root = new UIMenuGroup(null);
            root.AddButton(MenuButtonKind.LoadGame, LoadGame);
            root.AddButton(MenuButtonKind.NewGame, NewGame);
            // The lambda reads the settingsMenu field when it is pressed, not when it is created,
            // so it does not matter that settingsMenu is only assigned further down.
            root.AddButton(MenuButtonKind.Settings, () => SelectMenu(settingsMenu));
            root.AddButton(MenuButtonKind.Exit, ExitGame);

            rootInSession = new UIMenuGroup(ResumeSession);
            rootInSession.AddButton(MenuButtonKind.SaveGame, SaveGame);
            rootInSession.AddButton(MenuButtonKind.LoadGame, LoadGame);
            rootInSession.AddButton(MenuButtonKind.Resume, ResumeSession);
            rootInSession.AddButton(MenuButtonKind.Settings, () => SelectMenu(settingsMenu));
            rootInSession.AddButton(MenuButtonKind.ExitToMainMenu, ExitToMainMenu);

            #endregion Main menu

            #region Settings menu

            // Closing settings goes through GoToRootMenu, which saves any changed user settings
            // before returning to whichever root fits the session state.
            settingsMenu = new UIMenuGroup(() =>
            {
                GoToRootMenu();
                NWGame.PlayMenuSound(MenuSoundName.MenuBack);
            });

            if (style == MenuStyle.Main)
                settingsMenu.AddLanguageButton();

            settingsMenu.AddButton(MenuButtonKind.Game, () => SelectMenu(gameMenu));
            settingsMenu.AddButton(MenuButtonKind.Controls, ShowControls);

            if (GameBridge.Options.HasFlag(GameBridgeOptions.WindowedMode))
                settingsMenu.AddButton(MenuButtonKind.Video, () => SelectMenu(videoMenu));

            settingsMenu.AddButton(MenuButtonKind.Audio, () => SelectMenu(audioMenu));
            // Back buttons call Close on the current group, so they reuse that group's close
            // callback, including its navigation and back sound.
            settingsMenu.AddButton(MenuButtonKind.Back, () => CurrentMenuGroup.Close());

            #endregion Settings menu

            #region Game menu

            // Every subpage closes back to settings with the back sound.
            gameMenu = new UIMenuGroup(() =>
            {
                SelectMenu(settingsMenu);
                NWGame.PlayMenuSound(MenuSoundName.MenuBack);
            });

            if (GameBridge.CanChangeGamePadStyle)
                gameMenu.AddGamePadStyleButton();

            gameMenu.AddOttoModeButton();
            gameMenu.AddVibrationButton();

            if (style == MenuStyle.Main)
                gameMenu.AddButton(MenuButtonKind.Credits, ShowCredits);
            else
                gameMenu.AddCombatDifficultyButton();

            gameMenu.AddButton(MenuButtonKind.Back, () => CurrentMenuGroup.Close());

            #endregion Game menu

            #region Video menu

            if (GameBridge.Options.HasFlag(GameBridgeOptions.WindowedMode))
            {
                videoMenu = new UIMenuGroup(() =>
                {
                    SelectMenu(settingsMenu);
                    NWGame.PlayMenuSound(MenuSoundName.MenuBack);
                });

                if (GameBridge.Options.HasFlag(GameBridgeOptions.WindowedMode))
                    videoMenu.AddFullscreenButton();

                videoMenu.AddButton(MenuButtonKind.Back, () => CurrentMenuGroup.Close());
            }

            #endregion Video menu

            #region Audio menu

            audioMenu = new UIMenuGroup(() =>
            {
                SelectMenu(settingsMenu);
                NWGame.PlayMenuSound(MenuSoundName.MenuBack);
            });

            audioMenu.AddVolumeButton(VolumeCategory.FX);
            audioMenu.AddVolumeButton(VolumeCategory.Music);
            audioMenu.AddMuteSpeechBubbleButton();
            audioMenu.AddButton(MenuButtonKind.Back, () => CurrentMenuGroup.Close());

            #endregion Audio menu

            // A group is selected now so that CurrentMenuGroup is not null before Prepare runs.
            // Prepare picks the root again.
            SelectMenu(root);
        }

        private void ExitGame()
        {
            // The game exits only through the confirmation box. Its confirm action is
            // TinyGame.Instance.Exit, and null is passed for the other action.
            var scene = new MessageBoxScene("MessageBox.ExitGame", TinyGame.Instance.Exit, null);
            scene.PushScene();
        }

        private void ExitToMainMenu()
        {
            // The local function wraps Exit(0) so it fits the message box's callback parameter.
            void GoToMainMenu()
            {
                GameSession.Current.Exit(0);
            }

            var scene = new MessageBoxScene("MessageBox.ExitToMainMenu", GoToMainMenu, null);
            scene.PushScene();
        }

        /// <summary>
        /// Checks run in this order: up, down, next value, previous value, select. Only the first
        /// match is acted on in each call. It returns false when nothing matched or when a value
        /// change was asked of a button that is not an IValueChanger; for example, pressing right
        /// on Settings plays InputError and returns false.
        /// </summary>
        private bool HandleCurrentMenuInput()
        {
            if (previousButton.IsPressed(NWGame.PlayerIndex) || stickButton.IsUp(NWGame.PlayerIndex))
            {
                CurrentMenuGroup.SelectPreviousButton();
                NWGame.PlayMenuSound(MenuSoundName.MenuNavigation, allowFart: true);
                return true;
            }
            if (nextButton.IsPressed(NWGame.PlayerIndex) || stickButton.IsDown(NWGame.PlayerIndex))
            {
                CurrentMenuGroup.SelectNextButton();
                NWGame.PlayMenuSound(MenuSoundName.MenuNavigation, allowFart: true);
                return true;
            }

            if (nextButtonValue.IsPressed(NWGame.PlayerIndex) || stickButton.IsRight(NWGame.PlayerIndex))
            {
                if (!(CurrentMenuGroup.SelectedButton is IValueChanger))
                {
                    NWGame.PlayMenuSound(MenuSoundName.InputError);
                    return false;
                }

                // On a disabled value changer the press is used up without a sound. On an enabled
                // one, the change sound plays only when NextValue returns true.
                if (CurrentMenuGroup.SelectedButton.IsEnabled)
                {
                    var valueChanger = CurrentMenuGroup.SelectedButton as IValueChanger;
                    if (valueChanger?.NextValue() == true)
                        NWGame.PlayMenuSound(MenuSoundName.MenuChangeValue);
                }
                return true;
            }
            if (previousButtonValue.IsPressed(NWGame.PlayerIndex) || stickButton.IsLeft(NWGame.PlayerIndex))
            {
                if (!(CurrentMenuGroup.SelectedButton is IValueChanger))
                {
                    NWGame.PlayMenuSound(MenuSoundName.InputError);
                    return false;
                }

                if (CurrentMenuGroup.SelectedButton.IsEnabled)
                {
                    var valueChanger = CurrentMenuGroup.SelectedButton as IValueChanger;
                    if (valueChanger?.PreviousValue() == true)
                        NWGame.PlayMenuSound(MenuSoundName.MenuChangeValue);
                }
                return true;
            }
            // On an enabled button, select plays an error for value changers, which react only to
            // left and right. Any other button is pressed and plays the selection sound.
            if (selectButton.IsPressed(NWGame.PlayerIndex))
            {
                if (CurrentMenuGroup.SelectedButton.IsEnabled)
                {
                    if (CurrentMenuGroup.SelectedButton is IValueChanger)
                        NWGame.PlayMenuSound(MenuSoundName.InputError);
                    else
                    {
                        CurrentMenuGroup.SelectedButton.Press();
                        NWGame.PlayMenuSound(MenuSoundName.MenuSelection);
                    }
                }
                return true;
            }
            return false;
        }

        private void LoadGame()
        {
            var scene = new SaveSlotsScene { Mode = SaveSlotMenuMode.Load };
            NWGame.Instance.PushScene(scene);
        }

        private void NewGame()
        {
            // NewGameScene is pushed only after the 1000 transition has finished. While it runs,
            // HandleInput returns Handled without reading menu input.
            Scene.ScreenTransition.Start(TransitionMode.In, 1000, TransitionAudioBehaviors.All, () =>
            {
                var scene = new NewGameScene();
                NWGame.Instance.PushScene(scene);
            });
        }

        /// <summary>
        /// Resuming invalidates the session HUD and pops the scene that holds this menu.
        /// </summary>
        private void ResumeSession()
        {
            NWGame.PlayMenuSound(MenuSoundName.MenuBack);
            NWGame.Session.HUD.Invalidate();
            TinyGame.Instance.PopScene();
        }

        private void SaveGame()
        {
            var scene = new SaveSlotsScene { Mode = SaveSlotMenuMode.Save };
            NWGame.Instance.PushScene(scene);
        }

        /// <summary>
        /// If the group's selected button is disabled, for example Save when the session cannot
        /// save, the selection moves one step with SelectNextButton before the page is invalidated.
        /// </summary>
        private void SelectMenu(UIMenuGroup menu)
        {
            CurrentMenuGroup = menu;
            if (!menu.SelectedButton.IsEnabled)
                menu.SelectNextButton();
            Invalidate();
        }

        private void ShowCredits()
        {
            NWGame.Instance.PushScene(new CreditsScene());
        }

        private void ShowControls()
        {
            NWGame.Instance.PushScene(new ControlsScene());
        }

        #region Overrides

        protected override void OnDraw(GameTime gameTime)
        {
            // The pause background uses point sampling. The logo, which Prepare scales to 0.06,
            // uses linear sampling.
            if (Style == MenuStyle.Pause)
            {
                SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
                back.Draw(gameTime);
                SpriteBatchHelper.End();
            }

            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
            logo.Draw(gameTime);
            SpriteBatchHelper.End();

            CurrentMenuGroup?.Draw(gameTime);
        }

        protected override void OnInvalidate()
        {
            if (CurrentMenuGroup != null)
            {
                CurrentMenuGroup.Invalidate();
                // The group's Position is reapplied on every invalidation, which is how the value
                // set in Prepare reaches the visible buttons.
                CurrentMenuGroup.Position = Position;
            }
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            CurrentMenuGroup?.Update(gameTime);
            // The logo image is taken again every frame from NWGame.Instance.GameLogoImage.
            logo.Image = NWGame.Instance.GameLogoImage;
            logo.Update(gameTime);
            stickButton.Update(gameTime);
            base.OnUpdate(gameTime);
        }

        #endregion Overrides

        #region IInputHandler Members

        /// <summary>
        /// Gets a value indicating whether the input handler can be asked to handle input.
        /// </summary>
        /// <value><c>true</c> if this input handler can be asked to handle input; otherwise, <c>false</c>.</value>
        public bool CanHandleInput => true;

        /// <summary>
        /// Gets the current focused menu group.
        /// </summary>
        public UIMenuGroup CurrentMenuGroup { get; private set; }

        /// <summary>
        /// Goes back to the root menu.
        /// </summary>
        public void GoToRootMenu()
        {
            // Settings are gathered from the menu and written only when something changed. The
            // root then chosen depends on whether NWGame.Session is null.
            UserSettings.GatherValues();

            if (UserSettings.HasChanges)
                UserSettings.Save();

            SelectMenu(NWGame.Session == null ? root : rootInSession);
        }

        /// <summary>
        /// This returns Unhandled only when no group is current. Otherwise it returns Handled, even
        /// when HandleCurrentMenuInput matched nothing.
        /// </summary>
        public InputHandleResult HandleInput(GameTime gameTime)
        {
            if (CurrentMenuGroup == null)
                return InputHandleResult.Unhandled;

            if (Scene.IsScreenTransitionRunning)
                return InputHandleResult.Handled;
            // Both the back and the menu binding close the current group.
            if (backBinding.IsPressed(NWGame.PlayerIndex) || menuBinding.IsPressed(NWGame.PlayerIndex))
                CurrentMenuGroup.Close();
            else
                HandleCurrentMenuInput();
            return InputHandleResult.Handled;
        }

        /// <summary>
        /// Gets or sets the position of the menu.
        /// </summary>
        /// <value>The position.</value>
        public Vector2 Position
        {
            get => position;
            set
            {
                position = value;
                Invalidate();
            }
        }

        #endregion

        /// <summary>
        /// In Main style, the logo is placed at (80, 30) and the menu 11 below the logo's bottom.
        /// In Pause style, the logo is placed 30 below the safe area's top, the menu 13 below the
        /// logo, Save is enabled according to NWGame.Session.CanSave, and the pop sound plays. Both
        /// styles scale the logo to 0.06 first and end by returning to the root.
        /// </summary>
        public void Prepare()
        {
            logo.Scale = new Vector2(0.06f);

            if (Style == MenuStyle.Main)
            {
                logo.PivotOrigin = RectanglePoint.Middle;
                logo.Position = new Vector2(80f, 30f);
                Position = logo.BoundingBox.GetPoint(RectanglePoint.Bottom, 0f, 11f);
            }
            else
            {
                var saveMenuItem = rootInSession.GetButton(MenuButtonKind.SaveGame);
                if (saveMenuItem != null)
                    saveMenuItem.IsEnabled = NWGame.Session.CanSave;

                logo.PivotOrigin = RectanglePoint.Middle;
                logo.Position = GameConfig.SafeArea.GetPoint(RectanglePoint.Top, 0f, 30f);
                Position = logo.BoundingBox.GetPoint(RectanglePoint.Bottom, 0f, 13f);
                SoundHelper.Play(SoundCueName.PopMenu);
            }

            GoToRootMenu();
        }

        /// <summary>
        /// Gets the scene that contains this instance.
        /// </summary>
        public Scene Scene { get; private set; }

        /// <summary>
        /// Gets the style of the menu.
        /// </summary>
        /// <value>The style.</value>
        public MenuStyle Style { get; private set; }
    }
}
