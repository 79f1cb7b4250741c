/*
 * A two-button confirmation dialog built from one message key. The key plus ".Message", ".Cancel"
 * and ".Accept" gives the three texts, and the accept and cancel callbacks run after PopScene has
 * been called. If the message resolves to text with a line break, it is split across two stacked
 * sprites. OnInvalidate, triggered from OnInitialize, places the buttons from the safe area and
 * the ornaments from the message boxes. Each update recolors the button texts depending on whether
 * the keyboard is the active device.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NineWitches.UI;
using TinyEngine;
namespace NineWitches
{
    /// <summary>
    /// Represents a message box.
    /// </summary>
    public class MessageBoxScene : Scene
    {
        /// <summary>
        /// Static bindings are shared by every message box; the Menu binding acts as a second way
        /// to cancel.
        /// </summary>
        private static readonly InputBinding acceptButtonBinding = NWGame.GetInputBinding(GameInputBinding.MessageBoxAccept);
        private static readonly InputBinding cancelButtonBinding = NWGame.GetInputBinding(GameInputBinding.MessageBoxCancel);
        private static readonly InputBinding menuBinding = NWGame.GetInputBinding(GameInputBinding.Menu);
        private readonly ImageSprite bottomOrnament = new ImageSprite(NWGame.UIAtlas.MessageBoxBottom)
        {
            Color = ColorPalette.MessageBoxOrnament,
            PivotOrigin = RectanglePoint.Top,
            Position = GameConfig.VirtualCenter,
        };
        /// <summary>
        /// Both buttons are anchored by their right-bottom corner. OnInvalidate puts Cancel at the
        /// safe-area vertex and stacks Accept above it.
        /// </summary>
        private readonly UIControlLabel buttonAccept = UIControlLabel.CreateButton(GameInputBinding.MessageBoxAccept, RectanglePoint.RightBottom, true);
        private readonly UIControlLabel buttonCancel = UIControlLabel.CreateButton(GameInputBinding.MessageBoxCancel, RectanglePoint.RightBottom, true);
        private readonly TextSprite message = new TextSprite(SpriteFonts.Regular)
        {
            Color = ColorPalette.Text,
            MaximumWidth = 300,
            PivotOrigin = RectanglePoint.Middle,
            Position = GameConfig.VirtualCenter,
        };
        /// <summary>
        /// Top pivot, so OnInvalidate can hang this second line directly from the first line's
        /// bottom edge.
        /// </summary>
        private readonly TextSprite message2 = new TextSprite(SpriteFonts.Regular)
        {
            Color = ColorPalette.Text,
            MaximumWidth = 300,
            PivotOrigin = RectanglePoint.Top,
            Position = GameConfig.VirtualCenter,
        };
        private readonly ImageSprite topOrnament = new ImageSprite(NWGame.UIAtlas.MessageBoxTop)
        {
            Color = ColorPalette.MessageBoxOrnament,
            PivotOrigin = RectanglePoint.Bottom,
            Position = GameConfig.VirtualCenter
        };

        /// <summary>
        /// Convenience overload using SceneSettings.Background.
        /// </summary>
        public MessageBoxScene(string messageKey, Action onAccept, Action onCancel) : this(messageKey, onAccept, onCancel, SceneSettings.Background) { }

        /// <summary>
        /// Creates a new <see cref="MessageBoxScene"/>.
        /// </summary>
        /// <param name="messageKey">The message box message key.</param>
        /// <param name="onAccept">The callback to execute when the Accept button is pressed.</param>
        /// <param name="onCancel">The callback to execute when the Cancel button is pressed.</param>
        public MessageBoxScene(string messageKey, Action onAccept, Action onCancel, SceneSettings sceneSettings) : base(sceneSettings)
        {
            // Only the key is checked. Null callbacks are allowed and are simply skipped through
            // ?.Invoke.
            if (messageKey == null)
            {
                throw new ArgumentNullException(nameof(messageKey));
            }
            message.Text = messageKey + ".Message";
            buttonCancel.Text = messageKey + ".Cancel";
            buttonAccept.Text = messageKey + ".Accept";
            AcceptAction = onAccept;
            CancelAction = onCancel;
            // message2 copies the first line's scale so both lines render at the same size.
            message.Scale = ScaleInfo.MessageBoxText * SpriteFonts.ScaleFactor;
            message2.Scale = message.Scale;
            if (!message.IsEmpty)
            {
                // Split the message text in two lines if required.
                var sr = new StringReader(TextRepository.GetValue(message.Text) ?? message.Text);
                // Array initializers evaluate left to right, so the first ReadLine really yields
                // the first line.
                string[] parts = { sr.ReadLine(), sr.ReadLine() };
                // With a single line, parts[1] is null, so message keeps its key and message2
                // stays empty.
                if (parts[0] != null && parts[1] != null)
                {
                    message.Text = parts[0];
                    message2.Text = parts[1];
                }
            }
        }

        /// <summary>
        /// Gets the accept button callback to execute.
        /// </summary>
        public Action AcceptAction { get; private set; }

        /// <summary>
        /// Gets the cancel button callback to execute.
        /// </summary>
        public Action CancelAction { get; private set; }

        /// <summary>
        /// Gets the localized message.
        /// </summary>
        public string Message => TextRepository.GetValue(message.Text) ?? message.Text;

        protected override void OnDraw(GameTime gameTime)
        {
            // Ornaments use point sampling and text uses linear sampling, hence the separate
            // batches; the buttons draw outside them.
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            topOrnament.Draw(gameTime);
            bottomOrnament.Draw(gameTime);
            SpriteBatchHelper.End();
            buttonAccept.Draw(gameTime);
            buttonCancel.Draw(gameTime);
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
            message.Draw(gameTime);
            message2.Draw(gameTime);
            SpriteBatchHelper.End();
        }

        protected override InputHandleResult OnHandleInput(GameTime gameTime)
        {
            // The order of these statements is important!
            if (cancelButtonBinding.IsPressed(NWGame.PlayerIndex) || menuBinding.IsPressed(NWGame.PlayerIndex))
            {
                // Cancel or Menu is tested before Accept, so pressing both counts as cancel.
                // Cancel plays its sound after the callback, whereas Accept plays its sound before
                // popping.
                PopScene();
                CancelAction?.Invoke();
                NWGame.PlayMenuSound(MenuSoundName.MenuBack);
                return InputHandleResult.Handled;
            }
            else if (acceptButtonBinding.IsPressed(NWGame.PlayerIndex))
            {
                NWGame.PlayMenuSound(MenuSoundName.MenuSelection);
                PopScene();
                AcceptAction?.Invoke();
                return InputHandleResult.Handled;
            }
            return InputHandleResult.Unhandled;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Layout is computed once when the scene initializes, not per frame.
            Invalidate();
        }

        protected override void OnInvalidate()
        {
            base.OnInvalidate();
            var position = GameConfig.SafeAreaVertices[2];
            buttonCancel.Position = position;
            // Accept sits one Cancel height plus 3 above Cancel. With a 20-unit-high Cancel
            // button, Accept is 23 units higher.
            position.Y -= buttonCancel.BoundingBox.Height + 3;
            buttonAccept.Position = position;
            // For a base height of 360 and a 40-unit message box, PositionY becomes (360 - 40) / 2
            // = 160.
            message.PositionY = (GameConfig.BaseHeight - message.BoundingBox.Height) / 2;
            if (!message2.IsEmpty)
            {
                // Only a two-line message gets a second line, and its top starts at the first
                // line's bottom.
                message2.PositionY = message.BoundingBox.GetPoint(RectanglePoint.Bottom).Y;
            }
            // The top ornament goes 4 above the first line. The bottom ornament goes 5 below
            // whichever line is lowest: message2 if present, otherwise message.
            topOrnament.PositionY = message.BoundingBox.GetPoint(RectanglePoint.Top, 0, -4).Y;
            var target = message2.IsEmpty ? message : message2;
            bottomOrnament.PositionY = target.BoundingBox.GetPoint(RectanglePoint.Bottom, 0, 5).Y;
        }

        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            NWGame.PlayMenuSound(MenuSoundName.OpenMessageBox);
            // Line spacing is set here, at load, after the constructor has already split the text.
            message.LineSpacing = 40;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            topOrnament.Update(gameTime);
            bottomOrnament.Update(gameTime);
            message.Update(gameTime);
            message2.Update(gameTime);
            buttonAccept.Update(gameTime);
            buttonCancel.Update(gameTime);
            // Keyboard users get distinct accept and cancel text colors; other devices get the
            // plain text color.
            if (NWGame.Instance.ActiveDevice == InputDevice.Keyboard)
            {
                buttonAccept.TextColor = ColorPalette.AcceptText;
                buttonCancel.TextColor = ColorPalette.CancelText;
            }
            else
            {
                buttonAccept.TextColor = ColorPalette.Text;
                buttonCancel.TextColor = ColorPalette.Text;
            }
            base.OnUpdate(gameTime);
        }
    }
}
