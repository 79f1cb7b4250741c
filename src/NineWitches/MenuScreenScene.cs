/*
 * Serves as the base for full-screen menu pages. It draws an outlined title at the top of the safe
 * area and a Back prompt at its bottom-right, and runs a fade screen transition. Either of two
 * back bindings plays the back sound and pops the page. All input is swallowed while a transition
 * runs, and subclasses set Title and call these overrides through base.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NineWitches.UI;
using TinyEngine;

namespace NineWitches
{
    public abstract class MenuScreenScene : Scene
    {
        #region Constructors

        protected MenuScreenScene()
        {
            // The prompt is anchored by its right-bottom corner, so placing it at the safe area's
            // right-bottom point keeps it inside the safe area.
            backButton = UIControlLabel.CreateButton(GameInputBinding.Back, RectanglePoint.RightBottom, true);
            backButton.Position = GameConfig.SafeArea.GetPoint(RectanglePoint.RightBottom);
            backButton.Text = TextRepositoryHelper.EncodeVerbKey(Verb.Back);
            ScreenTransition = new FadeTransition();
        }

        #endregion Constructors

        #region Update & Draw

        protected override void OnDraw(GameTime gameTime)
        {
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
            titleText.Draw(gameTime);
            SpriteBatchHelper.End();
            // The back prompt stays hidden while the fade runs and appears once it has finished.
            if (!ScreenTransition.IsRunning)
                backButton.Draw(gameTime);
        }

        protected override void OnDrawScreenTransition(GameTime gameTime)
        {
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            ScreenTransition.Draw(gameTime);
            SpriteBatchHelper.End();
        }

        protected override InputHandleResult OnHandleInput(GameTime gameTime)
        {
            // Input is swallowed during the transition so a press can't pop the page mid-fade.
            if (IsScreenTransitionRunning)
                return InputHandleResult.Handled;
            else if (backBinding1.IsPressed(NWGame.PlayerIndex) || backBinding2.IsPressed(NWGame.PlayerIndex))
            {
                NWGame.PlayMenuSound(MenuSoundName.MenuBack);
                NWGame.Instance.PopScene();
                return InputHandleResult.Handled;
            }
            return base.OnHandleInput(gameTime);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Scale is set here, not in the field initializer, and combines the layer-title scale
            // with the global font scale factor.
            titleText.Scale = ScaleInfo.LayerTitle * SpriteFonts.ScaleFactor;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            // Child sprites update before the base scene's own update.
            titleText.Update(gameTime);
            backButton.Update(gameTime);
            base.OnUpdate(gameTime);
        }

        #endregion Update & Draw

        #region Properties

        public string Title
        {
            get
            {
                return titleText.Text;
            }
            set
            {
                titleText.Text = value;
            }
        }

        #endregion Properties

        #region Fields

        private readonly UIControlLabel backButton;
        private readonly TextSprite titleText = new TextSprite(SpriteFonts.Outlined)
        {
            Color = ColorPalette.Text,
            PivotOrigin = RectanglePoint.Top,
            Position = GameConfig.SafeArea.GetPoint(RectanglePoint.Top)
        };

        /// <summary>
        /// Two bindings are kept so that both the Back and MenuBack inputs close the page.
        /// </summary>
        private static readonly InputBinding
            backBinding1 = NWGame.GetInputBinding(GameInputBinding.Back),
            backBinding2 = NWGame.GetInputBinding(GameInputBinding.MenuBack);

        #endregion Fields
    }
}
