/*
 * Shows a reference screen of game controls: a picture of the keyboard or of the current gamepad
 * style, with a localized label for each action placed at fixed coordinates around it.
 * OnLoadContent picks the keyboard or gamepad view from the active input device and builds the
 * labels. Where a keyboard can be used, the previous and next device bindings flip the view,
 * rebuild the labels and invalidate, and OnInvalidate then chooses the images and places every
 * label for that view. Drawing is split into point-sampled batches for the art and a
 * linear-sampled batch for all text.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using SylaTo;
using TinyEngine;
using static NineWitches.MenuScreenScene;

namespace NineWitches.UI
{
    // Inside the namespace, so these bridge properties win over the bridge types of the same name from SylaTo.
    using static SylaTo.PlatformBridge;

    public sealed class ControlsScene : MenuScreenScene
    {
        /// <summary>
        /// One label per action. Each name is used as a dictionary key and inside the localization
        /// key. CreateLabels casts 0 to Count-1 to this enum, so the values must keep their default
        /// numbering from zero. A new member also needs a LayoutLabel call in every branch of
        /// OnInvalidate, or it keeps the default position of a freshly created sprite.
        /// </summary>
        private enum LabelName
        {
            Menu,
            Journal,
            SwitchPlane,
            Inventory,
            Move,
            Perception,
            Interact,
            Observe,
            Shoot,
            Somersault,
            SwitchCharacters
        }

        /// <summary>
        /// Chooses between the keyboard view and the gamepad view. OnLoadContent sets it,
        /// OnHandleInput flips it, and CreateLabel and OnInvalidate both read it.
        /// </summary>
        private bool isShowingKeyboardControls;
        /// <summary>
        /// Read once in OnInitialize, so a change of gamepad style made while this scene is open
        /// does not show here.
        /// </summary>
        private GamePadStyle style;

        private readonly ImageSprite background = new ImageSprite(NWGame.UIAtlas.BackgroundBlue);
        /// <summary>
        /// Placed near the bottom of the safe area. Its bounding box is the anchor for deviceLabel
        /// and both arrow controls, so it must be positioned before them.
        /// </summary>
        private readonly ImageSprite deviceFrame =  new ImageSprite(NWGame.UIAtlas.DeviceSelector) { PivotOrigin = RectanglePoint.Middle };
        /// <summary>
        /// Gets its image in OnInvalidate from the current view.
        /// </summary>
        private readonly ImageSprite deviceImage = new ImageSprite()  { PivotOrigin = RectanglePoint.Middle };

        /// <summary>
        /// The initial key is replaced in OnInvalidate with the keyboard or controller key.
        /// </summary>
        private readonly TextSprite deviceLabel = new TextSprite(SpriteFonts.Regular) { PivotOrigin = RectanglePoint.Middle, Scale = ScaleInfo.TextMedium * SpriteFonts.ScaleFactor, Text = "Controls.Device" };
        /// <summary>
        /// Only the XboxOne layout gives this an image. Every invalidation resets it to null and
        /// scale 1 first.
        /// </summary>
        private readonly ImageSprite deviceButtonLabels = new ImageSprite() { PivotOrigin = RectanglePoint.Middle };

        /// <summary>
        /// Holds the gamepad line overlay that links buttons to labels. It is null in the keyboard
        /// view.
        /// </summary>
        private readonly ImageSprite labelLines = new ImageSprite();
        /// <summary>
        /// The pivots put each arrow's outer edge on the frame edge it is placed at, so the arrows
        /// sit inside the frame.
        /// </summary>
        private readonly UIControl nextDevice = new UIControl(GameInputBinding.NextDevice) { PivotOrigin = RectanglePoint.Right };
        private readonly UIControl previousDevice = new UIControl(GameInputBinding.PreviousDevice) {  PivotOrigin = RectanglePoint.Left };

        /// <summary>
        /// Holds the same sprites as the labels dictionary, as a list for the indexed draw and
        /// update loops. CreateLabels rebuilds both together so they never differ.
        /// </summary>
        private readonly List<TextSprite> labelList = new List<TextSprite>();
        private readonly Dictionary<LabelName, TextSprite> labels = new Dictionary<LabelName, TextSprite>();

        public ControlsScene()
        {
            Title = "Controls.Title";
        }

        /// <summary>
        /// Builds the localization key as "Controls.{device}.{action}". In the keyboard view, Shoot
        /// gives "Controls.Keyboard.Shoot". With the XboxOne style it gives
        /// "Controls.XboxOne.Shoot". This is why the labels must be rebuilt whenever the view
        /// changes.
        /// </summary>
        private TextSprite CreateLabel(LabelName labelName)
        {
            string device = this.isShowingKeyboardControls ? InputDevice.Keyboard.ToString() : this.style.ToString();

            return new TextSprite(SpriteFonts.Regular)
            {
                Color = ColorPalette.Text,
                IsLocalizable = true,
                Scale = ScaleInfo.TextControlLabel * SpriteFonts.ScaleFactor,
                Text = string.Format("Controls.{0}.{1}", device, labelName)
            };
        }

        private void CreateLabels()
        {
            this.labels.Clear();

            // Relies on the enum values being contiguous from zero. Each pass replaces the old
            // sprite for that key.
            for (int i = 0; i < Enum.GetValues(typeof(LabelName)).Length; i++)
            {
                this.labels[(LabelName)i] = this.CreateLabel((LabelName)i);
            }

            // Limit the width of the switch plane label.
            this.labels[LabelName.SwitchPlane].MaximumWidth = 70;

            // The old sprites are dropped, and the list takes the new ones from the dictionary.
            this.labelList.Clear();
            this.labelList.AddRange(this.labels.Values);
            // The new sprites have no position yet, so a relayout is needed before they are drawn.
            this.Invalidate();
        }

        protected override void OnDraw(GameTime gameTime)
        {
            // Background, device image and overlays each get their own point-sampled batch, drawn
            // in that order so later layers sit on top.
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            this.background.Draw(gameTime);
            SpriteBatchHelper.End();

            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            this.deviceImage.Draw(gameTime);
            SpriteBatchHelper.End();

            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            this.deviceButtonLabels.Draw(gameTime);
            this.labelLines.Draw(gameTime);

            // The device selector is drawn only where OnHandleInput also accepts the toggle.
            if (GameBridge.CanUseKeyboard)
            {
                this.deviceFrame.Draw(gameTime);
                this.previousDevice.Draw(gameTime);
                this.nextDevice.Draw(gameTime);
            }

            SpriteBatchHelper.End();

            // Text uses linear sampling, so all labels share one batch after the pixel art.
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);

            // Draw all same label fonts in one pass.
            for (int i = 0; i < labelList.Count; i++)
                this.labelList[i].Draw(gameTime);

            if (GameBridge.CanUseKeyboard)
            {
                this.deviceLabel.Draw(gameTime);
            }

            SpriteBatchHelper.End();

            // The base scene draws after this scene's own sprites.
            base.OnDraw(gameTime);
        }

        /// <summary>
        /// With only two views, both bindings have the same effect: they flip the view. Returning
        /// Handled keeps the same press from also reaching the base handler.
        /// </summary>
        protected override InputHandleResult OnHandleInput(GameTime gameTime)
        {
            if (GameBridge.CanUseKeyboard)
            {
                // Toggle controller images.
                if (this.previousDevice.InputBinding.IsPressed(NWGame.PlayerIndex) || this.nextDevice.InputBinding.IsPressed(NWGame.PlayerIndex))
                {
                    NWGame.PlayMenuSound(MenuSoundName.MenuNavigation);
                    this.isShowingKeyboardControls = !this.isShowingKeyboardControls;
                    // Rebuilds the labels because their localization keys depend on the view. This
                    // also triggers the relayout.
                    this.CreateLabels();
                    return InputHandleResult.Handled;
                }
            }

            return base.OnHandleInput(gameTime);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Stored after base initialization and used by CreateLabel and OnInvalidate for every
            // later rebuild.
            this.style = GameBridge.GamePadStyle;
        }

        /// <summary>
        /// Sets the device image, overlay, selector and label positions for the current view. All
        /// label coordinates are absolute UI positions, not offsets from the device image.
        /// </summary>
        protected override void OnInvalidate()
        {
            // Sets both position and pivot. Every enum value is present after CreateLabels, so the
            // lookup finds each name.
            void LayoutLabel(LabelName labelName, float x, float y, RectanglePoint pivotOrigin)
            {
                this.labels[labelName].Position = new Vector2(x, y);
                this.labels[labelName].PivotOrigin = pivotOrigin;
            }

            // The device image is centred in the safe area at its native scale, and the fixed
            // label coordinates below match that placement.
            this.deviceImage.Position = GameConfig.SafeArea.Center;
            this.deviceImage.Scale = Vector2.One;

            // Update the image.
            string deviceImageName;
            string overlayImageName;

            if (this.isShowingKeyboardControls)
            {
                deviceImageName = InputDevice.Keyboard.ToString();
                overlayImageName = null;
            }
            else
            {
                // For the XboxOne style this gives "XboxOneGamePad", and the overlay becomes
                // "XboxOneGamePadLines".
                deviceImageName = this.style.ToString();
                deviceImageName += "GamePad";
                overlayImageName = deviceImageName + "Lines";
            }

            this.labelLines.Image = overlayImageName == null ? null : NWGame.UIAtlas.GetImage(overlayImageName);

            this.deviceImage.Image = NWGame.UIAtlas[deviceImageName];
            // Reset here so a view without button labels does not keep the XboxOne image.
            this.deviceButtonLabels.Image = null;
            this.deviceButtonLabels.Scale = Vector2.One;

            // Places the frame 15 units above the bottom centre of the safe area, rounded to zero
            // decimals.
            this.deviceFrame.Position = GameHelper.Round(GameConfig.SafeArea.GetPoint(RectanglePoint.Bottom, 0, -15), 0);
            this.deviceLabel.Text = this.isShowingKeyboardControls ? "Controls.Keyboard" : "Controls.Controller";
            // Centres the text in the frame. With the Chinese font set it is shifted half a unit
            // down.
            this.deviceLabel.Position = this.deviceFrame.BoundingBox.GetPoint(RectanglePoint.Middle);
            if (SpriteFonts.CurrentSet == FontSet.Chinese) this.deviceLabel.PositionY += .5f;

            this.previousDevice.Position = this.deviceFrame.BoundingBox.GetPoint(RectanglePoint.Left);
            this.nextDevice.Position = this.deviceFrame.BoundingBox.GetPoint(RectanglePoint.Right);

            // Controller and keyboard label configurations.
            if (this.isShowingKeyboardControls)
            {
                // Keyboard layout. Labels at x 67 are right-aligned to the left of the image, and
                // those at x 257 are left-aligned to its right.
                LayoutLabel(LabelName.Interact, 190, 114, RectanglePoint.LeftTop);
                LayoutLabel(LabelName.Inventory, 257, 45, RectanglePoint.Left);
                LayoutLabel(LabelName.Somersault, 257, 133, RectanglePoint.Left);
                LayoutLabel(LabelName.Journal, 67, 99, RectanglePoint.Right);
                LayoutLabel(LabelName.Menu, 67, 123, RectanglePoint.Right);
                LayoutLabel(LabelName.Move, 67, 73, RectanglePoint.Right);
                LayoutLabel(LabelName.Observe, 257, 32, RectanglePoint.Left);
                LayoutLabel(LabelName.Perception, 257, 58, RectanglePoint.Left);
                LayoutLabel(LabelName.Shoot, 257, 95, RectanglePoint.Left);
                LayoutLabel(LabelName.SwitchCharacters, 67, 45, RectanglePoint.Right);
                LayoutLabel(LabelName.SwitchPlane, 257, 82, RectanglePoint.Left);
            }
            else
            {
                // A style without a case here leaves the labels at whatever position their sprites
                // already have.
                switch (this.style)
                {
                    case GamePadStyle.XboxOne:
                        // Forms the atlas name from the style, for example "XboxOneButtonLabels".
                        // It is placed at a fixed point and drawn at a third of its size.
                        this.deviceButtonLabels.Image = NWGame.UIAtlas.GetImage(this.style.ToString() + "ButtonLabels");
                        this.deviceButtonLabels.Position = new Vector2(170.5f, 92.5f);
                        this.deviceButtonLabels.Scale = new Vector2(.33f);

                        LayoutLabel(LabelName.Interact, 242, 123, RectanglePoint.Left);
                        LayoutLabel(LabelName.Inventory, 242, 34, RectanglePoint.Left);
                        LayoutLabel(LabelName.Somersault, 242, 48, RectanglePoint.Left);
                        LayoutLabel(LabelName.Journal, 192, 39, RectanglePoint.RightBottom);
                        LayoutLabel(LabelName.Menu, 150, 65, RectanglePoint.Right);
                        LayoutLabel(LabelName.Move, 99, 92, RectanglePoint.Right);
                        LayoutLabel(LabelName.Observe, 150, 54, RectanglePoint.Right);
                        LayoutLabel(LabelName.Perception, 242, 61, RectanglePoint.Left);
                        LayoutLabel(LabelName.Shoot, 242, 99, RectanglePoint.Left);
                        LayoutLabel(LabelName.SwitchCharacters, 99, 74, RectanglePoint.Right);
                        LayoutLabel(LabelName.SwitchPlane, 242, 86, RectanglePoint.Left);
                        break;
                    case GamePadStyle.PlayStation4:
                        LayoutLabel(LabelName.Interact, 255, 128, RectanglePoint.Left);
                        LayoutLabel(LabelName.Inventory, 255, 36, RectanglePoint.Left);
                        LayoutLabel(LabelName.Somersault, 255, 50, RectanglePoint.Left);
                        LayoutLabel(LabelName.Journal, 193, 33, RectanglePoint.Bottom);
                        LayoutLabel(LabelName.Menu, 163, 66, RectanglePoint.Bottom);
                        LayoutLabel(LabelName.Move, 94, 108, RectanglePoint.Right);
                        LayoutLabel(LabelName.Observe, 163, 41, RectanglePoint.Right);
                        LayoutLabel(LabelName.Perception, 255, 63, RectanglePoint.Left);
                        LayoutLabel(LabelName.Shoot, 255, 102, RectanglePoint.Left);
                        LayoutLabel(LabelName.SwitchCharacters, 94, 68, RectanglePoint.Right);
                        LayoutLabel(LabelName.SwitchPlane, 255, 89, RectanglePoint.Left);
                        break;
                    case GamePadStyle.NintendoSwitch:
                        LayoutLabel(LabelName.Interact, 256, 92, RectanglePoint.Left);
                        LayoutLabel(LabelName.Inventory, 135, 33, RectanglePoint.Right);
                        LayoutLabel(LabelName.Somersault, 135, 46, RectanglePoint.Right);
                        LayoutLabel(LabelName.Journal, 195, 42, RectanglePoint.Bottom);
                        LayoutLabel(LabelName.Menu, 179, 63, RectanglePoint.Bottom);
                        LayoutLabel(LabelName.Move, 78, 93, RectanglePoint.Right);
                        LayoutLabel(LabelName.Observe, 256, 61, RectanglePoint.Left);
                        LayoutLabel(LabelName.Perception, 135, 59, RectanglePoint.Right);
                        LayoutLabel(LabelName.Shoot, 256, 130, RectanglePoint.Left);
                        LayoutLabel(LabelName.SwitchCharacters, 78, 72, RectanglePoint.Right);
                        LayoutLabel(LabelName.SwitchPlane, 256, 117, RectanglePoint.Left);
                        break;
                }
            }
        }

        /// <summary>
        /// The initial view follows the device currently in use. The labels are built only after
        /// base content loading, using the style stored in OnInitialize.
        /// </summary>
        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            this.isShowingKeyboardControls = NWGame.Instance.ActiveDevice == InputDevice.Keyboard;
            this.CreateLabels();
        }

        /// <summary>
        /// Updates the same sprites OnDraw shows. The selector parts are updated only where they
        /// are drawn.
        /// </summary>
        protected override void OnUpdate(GameTime gameTime)
        {
            this.deviceImage.Update(gameTime);
            for (int i = 0; i < labelList.Count; i++)
                this.labelList[i].Update(gameTime);

            if (GameBridge.CanUseKeyboard)
            {
                this.deviceLabel.Update(gameTime);
                this.previousDevice.Update(gameTime);
                this.nextDevice.Update(gameTime);
            }

            base.OnUpdate(gameTime);
        }
    }
}
