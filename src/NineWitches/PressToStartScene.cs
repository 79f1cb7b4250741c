/*
 * Opening splash: the game logo sits 18 units above center, over a background that slowly zooms,
 * with a pulsing prompt below it. Once the start delay and the fade-out are over, any change on a
 * connected gamepad, or on the keyboard where allowed, plays a selection sound and fades into the
 * main title scene. A gamepad press also sets the player index the game reads.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;
using static SylaTo.PlatformBridge;
using Microsoft.Xna.Framework.Input;

namespace NineWitches
{
    /// <summary>
    /// Represents the splash screen at the game startup.
    /// </summary>
    public sealed class PressToStartScene : SplashImageScene
    {
        private const float imageScale = 0.14f;
        private readonly ImageSprite background = new ImageSprite(NWGame.MenuAtlas.OuterSpace) { PivotOrigin = RectanglePoint.Middle, Position = GameConfig.VirtualCenter };
        private readonly TextSprite textSprite = new TextSprite(SpriteFonts.Outlined) { Color = ColorPalette.Text, PivotOrigin = RectanglePoint.Bottom };

        /// <summary>
        /// Creates an instance of PressToStartScene
        /// </summary>
        public PressToStartScene() : base(NWGame.Instance.GameLogoImage,
                                    GameConfig.VirtualCenter - new Vector2(0, 18),
                                    imageScale)
        {
            // Scales the background from 1 to 1.3 times over 40,000 ms, so the zoom takes 40
            // seconds.
            background.Tweens.ScaleTween = Vector2Tween.StartNew(TweenStyle.QuadraticEaseInOut, Vector2.One, Vector2.One * 1.3f, 40 * 1000);
            textSprite.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.QuadraticEaseInOut, textSprite.Color, textSprite.Color * 0.4f, 1000, -1);
            NextScene = new MainTitleScene();
            // No Duration is set, so SplashScene starts no auto-advance timer and the scene waits
            // for input. With StartDelay at 1000 and the 700 ms fade set by SplashImageScene,
            // input is first accepted after about 1.7 seconds.
            StartDelay = 1000;
        }

        protected override void OnDraw(GameTime gameTime)
        {
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            background.Draw(gameTime);
            SpriteBatchHelper.End();

            base.OnDraw(gameTime);

            // The prompt is hidden while any transition runs and once leaving has begun.
            if (!MovingToNextScene && !ScreenTransition.IsRunning)
            {
                SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
                textSprite.Draw(gameTime);
                SpriteBatchHelper.End();
            }
        }

        protected override InputHandleResult OnHandleInput(GameTime gameTime)
        {
            // Reporting Handled here swallows input before the start and during fades.
            if (!HasStarted || ScreenTransition.IsRunning)
            {
                return InputHandleResult.Handled;
            }

            bool playerPressedSomething = false;
            foreach (var gamePadIndex in TinyEngine.InputEngine.FindConnectedGamePads())
            {
                // Entries of -1 are skipped. The first pad with changed input becomes the player
                // index, and the loop stops there.
                if (gamePadIndex == -1)
                    continue;

                if (InputEngine.HasGamePadInputChanged(gamePadIndex))
                {
                    NWGame.PlayerIndex = (PlayerIndex)gamePadIndex;
                    playerPressedSomething = true;
                    break;
                }
            }

            // Keyboard input counts only where the platform allows it, and it leaves the player
            // index unchanged.
            if (GameBridge.CanUseKeyboard && InputEngine.HasKeyboardInputChanged)
            {
                playerPressedSomething = true;
            }

            if (playerPressedSomething)
            {
                NWGame.PlayMenuSound(MenuSoundName.MenuSelection);
                GoToNextScene(TransitionAudioBehaviors.All);
                return InputHandleResult.Handled;
            }

            return InputHandleResult.Unhandled;
        }

        protected override void OnInitialize()
        {
            UserSettings.Load();
            InputEngine.Reset();
            base.OnInitialize();
        }

        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            SoundEngine.PlaySong(SongName.MainMenu.ToString(), true, 0, 2000);
            // Placed at the logo's bottom with an 18-unit offset; the logo was already set by the
            // base constructor.
            textSprite.Position = Image.BoundingBox.GetPoint(RectanglePoint.Bottom, 0, 18);
            var textKey = GameBridge.CanUseKeyboard ? "PressAnyKeyOrButton" : "PressAnyButton";
            textSprite.Text = TextRepositoryHelper.EncodePlatformMessageKey(textKey);
            textSprite.Scale = ScaleInfo.TextLarge * SpriteFonts.ScaleFactor;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            background.Update(gameTime);
            textSprite.Update(gameTime);
        }

        public override bool CanHandleInput
        {
            get { return !MovingToNextScene && base.CanHandleInput; }
        }
    }
}
