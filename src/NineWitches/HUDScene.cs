/*
 * Shows a HUD overlay that draws one input-prompt button in the bottom-right of the safe area and
 * closes itself when that button's binding is pressed. The constructor turns the HUDSceneSettings
 * flags into base SceneSettings, builds the button, and then assigns InputBinding, whose setter
 * copies the binding and its encoded text into the button. OnLoadContent later replaces that text
 * with a localized label. With the Closeup flag the scene also updates the astral plane and, while
 * active on that plane, draws its atmosphere and deformation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NineWitches.Environment;
using NineWitches.UI;
using TinyEngine;

namespace NineWitches
{
    public class HUDScene : Scene
    {
        /// <summary>
        /// With no flags, GetSceneSettings returns only KeepPreviousScenesAlive, so the scenes
        /// underneath keep running.
        /// </summary>
        public HUDScene(GameInputBinding inputBinding) : this(inputBinding, HUDSceneSettings.None)
        {
            // empty code
        }

        public HUDScene(GameInputBinding inputBinding, HUDSceneSettings settings) : base(GetSceneSettings(settings))
        {
            // The button has to exist before InputBinding is assigned on the next line, because
            // the setter writes straight into it. Field initializers have already run, so the
            // first button lands on the safe-area bottom-right corner.
            button = CreateButton(inputBinding);
            InputBinding = NWGame.GetInputBinding(inputBinding);
            HUDSceneSettings = settings;
            ScreenTransition = new FadeTransition();
        }

        #region Buttons & Input

        /// <summary>
        /// This is static because it runs inside the base-constructor call, before the instance
        /// exists. For example, Closeup | PauseMusic yields Background | KeepPreviousScenesAlive |
        /// PauseMusic, while PauseScene on its own yields None.
        /// </summary>
        private static SceneSettings GetSceneSettings(HUDSceneSettings settings)
        {
            var a = SceneSettings.None;
            if (settings.HasFlag(HUDSceneSettings.Closeup))
                a |= SceneSettings.Background;
            if (!settings.HasFlag(HUDSceneSettings.PauseScene))
                a |= SceneSettings.KeepPreviousScenesAlive;
            if (settings.HasFlag(HUDSceneSettings.PauseMusic))
                a |= SceneSettings.PauseMusic;
            return a;
        }

        /// <summary>
        /// The four Button* properties only pass through to the button, which lets subclasses move,
        /// scale and re-anchor it.
        /// </summary>
        protected RectanglePoint ButtonPivotOrigin
        {
            get
            {
                return button.PivotOrigin;
            }
            set
            {
                button.PivotOrigin = value;
            }
        }

        protected Vector2 ButtonImageScale
        {
            get
            {
                return button.ImageScale;
            }
            set
            {
                button.ImageScale = value;
            }
        }

        protected Vector2 ButtonPosition
        {
            get
            {
                return button.Position;
            }
            set
            {
                button.Position = value;
            }
        }

        protected Vector2 ButtonTextScale
        {
            get
            {
                return button.TextScale;
            }
            set
            {
                button.TextScale = value;
            }
        }

        protected UIControlLabel CreateButton(GameInputBinding inputBinding)
        {
            var button = UIControlLabel.CreateButton(inputBinding, RectanglePoint.RightBottom, true);
            button.Position = newButtonPosition;
            // Moves the spawn point up by this button's height plus one pixel, so a later
            // CreateButton call stacks above this one. A 10-pixel button at Y 170 puts the next
            // one at Y 159.
            newButtonPosition.Y -= button.BoundingBox.Height + 1;
            return button;
        }

        #endregion Buttons & Input

        #region Update & Draw

        protected override void OnDraw(GameTime gameTime)
        {
            // The shade is drawn first so the astral effects and the button sit on top of it.
            if (HUDSceneSettings.HasFlag(HUDSceneSettings.BackgroundShade))
                shade.Draw(gameTime);
            if (NWGame.Session.CurrentPlane == Plane.Astral && IsSceneActive && HUDSceneSettings.HasFlag(HUDSceneSettings.Closeup))
            {
                NWGame.Session.AstralPlane.DrawAtmosphere(TinyGame.Instance.RenderTargets);
                AstralPlane.DrawPlaneDeformation(TinyGame.Instance.RenderTargets);
            }
            if (CanDrawButtons)
                button.Draw(gameTime);
        }

        protected override void OnDrawScreenTransition(GameTime gameTime)
        {
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            ScreenTransition.Draw(gameTime);
            SpriteBatchHelper.End();
        }

        protected override InputHandleResult OnHandleInput(GameTime gameTime)
        {
            // This is checked before the scene's own binding, so a menu press only shows the
            // prohibition icon and is reported as Handled.
            if (menuBinding.IsPressed(NWGame.PlayerIndex))
            {
                NWGame.Instance.ShowProhibitionIcon();
                return InputHandleResult.Handled;
            }
            else if (InputBinding != null && InputBinding.IsPressed(NWGame.PlayerIndex))
            {
                // NoButton only silences the close sound; the binding still pops the scene.
                if (!HUDSceneSettings.HasFlag(HUDSceneSettings.NoButton))
                    SoundHelper.Play(SoundCueName.CloseLayer);
                TinyGame.Instance.PopScene();
                return InputHandleResult.Handled;
            }
            return InputHandleResult.Unhandled;
        }

        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            // Overwrites the encoded text that the InputBinding setter gave the button with the
            // string stored under "InputBindings." plus the binding's name.
            if (InputBinding != null)
                button.Text = TextRepository.GetValue("InputBindings." + InputBinding.Name);
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            // The shade and the button are updated every frame, even when their flags keep them
            // from being drawn.
            shade.Update(gameTime);
            button.Update(gameTime);
            if (HUDSceneSettings.HasFlag(HUDSceneSettings.Closeup))
                NWGame.Session.AstralPlane.Update(gameTime);
        }

        #endregion Update & Draw

        #region Properties

        public RectangleF ButtonBoundingBox
        {
            get
            {
                return button.BoundingBox;
            }
        }

        public virtual bool CanDrawButtons
        {
            get
            {
                // The button is hidden when there is no binding, when NoButton is set, or while
                // the input engine is suspended.
                return !(InputBinding is null) && !HUDSceneSettings.HasFlag(HUDSceneSettings.NoButton) && !InputEngine.IsSuspended;
            }
        }

        public HUDSceneSettings HUDSceneSettings
        {
            get;
            private set;
        }

        public InputBinding InputBinding
        {
            get
            {
                return inputBinding;
            }
            set
            {
                // Only a changed value reaches the button. Assigning null clears the button's
                // binding but leaves its previous text.
                if (value != inputBinding)
                {
                    button.InputBinding = value;
                    if (value != null)
                        button.Text = TextRepositoryHelper.EncodeInputBindingKey(value);
                    inputBinding = value;
                }
            }
        }

        #endregion Properties

        #region Fields

        private readonly UIControlLabel button;
        private Vector2 newButtonPosition = GameConfig.SafeArea.GetPoint(RectanglePoint.RightBottom);
        private readonly BackgroundShade shade = new BackgroundShade();
        private static readonly InputBinding menuBinding = NWGame.GetInputBinding(GameInputBinding.Menu);
        private InputBinding inputBinding;

        #endregion Fields
    }
}
