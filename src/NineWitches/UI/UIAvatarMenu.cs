/*
 * Shows the current avatar's four command buttons (A, B, X, Y) as on-screen prompts. Reset takes
 * the bindings that mean "no command" and copies them into emptyCommands. OnInvalidate then asks
 * the avatar for each command's binding, greys out any button whose binding is the same instance
 * as its empty one, and sets HasCommands when at least one button is not empty. The layout follows
 * the active input device: a diamond for a gamepad and a row with one key above for the keyboard.
 * OnUpdate calls Invalidate again whenever the device changes.
 */
using Microsoft.Xna.Framework;
using static SylaTo.PlatformBridge;
using System;
using TinyEngine;

namespace NineWitches.UI
{
    public sealed class UIAvatarMenu : UIComponent
    {
        /// <summary>
        /// The device the current layout was built for, compared on every update to spot a change.
        /// </summary>
        private InputDevice lastKnownDevice;

        /// <summary>
        /// Gamepad diamond, indexed A, B, X, Y like buttons: A at the bottom, B right, X left and Y
        /// on top.
        /// </summary>
        private readonly Vector2[] abxyPositions = {
            new Vector2(287f, 163f),
            new Vector2(299f, 156f),
            new Vector2(275f, 156f),
            new Vector2(287f, 149f)
        };

        /// <summary>
        /// [0] = A, [1] = B, [2] = X, [3] = Y
        /// </summary>
        private readonly UIControl[] buttons = new UIControl[4];

        /// <summary>
        /// Bindings used when a command is empty
        ///
        /// [0] = A, [1] = B, [2] = X, [3] = Y
        /// </summary>
        private readonly InputBinding[] commands = new InputBinding[4];

        /// <summary>
        /// Snapshot of the command bindings that are empty
        ///
        /// [0] = A, [1] = B, [2] = X, [3] = Y
        /// </summary>
        private readonly InputBinding[] emptyCommands = new InputBinding[4];

        /// <summary>
        /// Initializes a new instance of the <see cref="UIAvatarMenu"/> class.
        /// </summary>
        public UIAvatarMenu()
        {
            // The buttons are created once here, and their bindings are assigned later in
            // OnInvalidate.
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i] = new UIControl
                {
                    UseBindingNameForImage = true
                };
            }

            // Fills emptyCommands now so that reference comparisons have a value to compare
            // against before the first invalidation.
            Reset();
        }

        /// <summary>
        /// Null when there is no session or no current avatar.
        /// </summary>
        public static PlayerCharacter Avatar => NWGame.Session?.Avatar;

        public override bool CanDraw
        {
            get
            {
                UIControlHelp help = NWGame.Session?.HUD?.ControlHelp;
                // False without a session or HUD. Otherwise the menu draws unless the control help
                // is both visible and at the bottom.
                return help != null && (!help.IsVisible || !help.AtBottom);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the given command exists.
        /// </summary>
        public bool HasCommand(AvatarCommand command)
        {
            // This is a reference comparison, so a command counts as empty only when
            // NWGame.GetInputBinding returned the very instance stored in emptyCommands.
            return !ReferenceEquals(buttons[(int)command].InputBinding, emptyCommands[(int)command]);
        }

        /// <summary>
        /// Gets a value indicating whether there are any commands.
        /// </summary>
        public bool HasCommands { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the given command is being pressed.
        /// </summary>
        public bool IsCommandBeingPressed(AvatarCommand command)
        {
            // Casts the command straight to an index into the four-element array, so AvatarCommand
            // values must stay within 0 to 3.
            return buttons[(int)command].InputBinding.IsPressed(NWGame.PlayerIndex);
        }

        /// <summary>
        /// Gets a value indicating whether the given command is being pressed.
        /// Will also shake the button if it is currently being pressed.
        /// </summary>
        public bool TestCommandPressed(AvatarCommand command)
        {
            if (IsCommandBeingPressed(command))
            {
                // Shakes the button as visible feedback for a press that was detected.
                buttons[(int)command].Shake();
                return true;
            }

            return false;
        }

        #region Private

        /// <summary>
        /// Returns None when there is no avatar or the command is not A, B, X or Y.
        /// </summary>
        private static GameInputBinding GetInputBinding(AvatarCommand command)
        {
            if (Avatar != null)
            {
                switch (command)
                {
                    case AvatarCommand.A:
                        return Avatar.GetBindingA();

                    case AvatarCommand.B:
                        return Avatar.GetBindingB();

                    case AvatarCommand.X:
                        return Avatar.GetBindingX();

                    case AvatarCommand.Y:
                        return Avatar.GetBindingY();
                }
            }

            return GameInputBinding.None;
        }

        private void LayoutAsGamePad()
        {
            for (int i = 0; i < abxyPositions.Length; i++)
            {
                buttons[i].Position = abxyPositions[i];
            }
        }

        /// <summary>
        /// Keyboard layout: A, B and X sit in one row at y 161, and Y sits above A.
        /// </summary>
        private void LayoutAsKeyboard()
        {
            buttons[0].Position = new Vector2(286, 161);
            buttons[1].Position = new Vector2(299, 161);
            buttons[2].Position = new Vector2(273, 161);
            buttons[3].Position = new Vector2(286, 148);
        }

        private void Reset()
        {
            commands[0] = NWGame.GetInputBinding(GameInputBinding.AvatarEmptyCommandA);
            commands[1] = NWGame.GetInputBinding(GameInputBinding.AvatarEmptyCommandB);
            commands[2] = NWGame.GetInputBinding(GameInputBinding.AvatarEmptyCommandX);
            commands[3] = NWGame.GetInputBinding(GameInputBinding.AvatarEmptyCommandY);
            // Copies the references into the snapshot, and HasCommand and OnInvalidate compare
            // buttons against it.
            commands.CopyTo(emptyCommands, 0);
        }

        #endregion Private

        protected override void OnDraw(GameTime gameTime)
        {
            // With no avatar nothing is drawn, although the buttons keep their last bindings.
            if (Avatar == null)
            {
                return;
            }

            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, Microsoft.Xna.Framework.Graphics.SamplerState.PointClamp);

            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Draw(gameTime);
            }

            SpriteBatchHelper.End();
        }

        protected override void OnInvalidate()
        {
            // Cleared first so that it ends true only if this pass finds a command that is not
            // empty.
            HasCommands = false;

            if (Avatar == null)
            {
                // Without an avatar the empty snapshot is refreshed, and the layout and buttons
                // are left alone.
                Reset();
                return;
            }

            lastKnownDevice = NWGame.Instance.ActiveDevice;

            // The gamepad layout is also used when the platform cannot use a keyboard, whatever
            // device is active.
            if (lastKnownDevice == InputDevice.Gamepad || !GameBridge.CanUseKeyboard)
            {
                LayoutAsGamePad();
            }
            else
            {
                LayoutAsKeyboard();
            }

            // Each enum value's integer doubles as the index into buttons and emptyCommands.
            foreach (AvatarCommand command in Enum.GetValues(typeof(AvatarCommand)))
            {
                GameInputBinding binding = GetInputBinding(command);
                buttons[(int)command].InputBinding = NWGame.GetInputBinding(binding);
                // Empty commands are drawn in the disabled color and the rest in white.
                buttons[(int)command].Color = ReferenceEquals(buttons[(int)command].InputBinding, emptyCommands[(int)command])
                    ? ColorPalette.DisabledButton : Color.White;

                if (!ReferenceEquals(buttons[(int)command].InputBinding, emptyCommands[(int)command]))
                {
                    HasCommands = true;
                }
            }
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            if (NWGame.Session.Avatar == null)
            {
                return;
            }

            // A device switch triggers Invalidate, which rebuilds both the layout and the
            // bindings.
            if (NWGame.Instance.ActiveDevice != lastKnownDevice)
            {
                Invalidate();
            }

            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Update(gameTime);
            }
        }
    }
}
