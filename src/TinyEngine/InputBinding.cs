using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TinyEngine
{
    /// <summary>
    /// Describes a input binding to be used with InputEngine.
    /// Can be altered by the user via the configuration tools.
    /// </summary>
    public sealed class InputBinding
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InputBinding"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="button">The button.</param>
        /// <param name="key">The key.</param>
        /// <remarks>
        /// The secondary key will be empty while used with this constructor.
        /// </remarks>
        public InputBinding(string name, Buttons? button, Keys key)
            : this(name, button, key, Keys.None)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InputBinding"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="button">The button.</param>
        /// <param name="key">The key.</param>
        /// <param name="secondaryKey">The secondary key.</param>
        public InputBinding(string name, Buttons? button, Keys key, Keys secondaryKey)
        {
            Name = name;
            Button = button;
            Key = key;
            SecondaryKey = secondaryKey;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the analog button.
        /// </summary>
        /// <value>The analog button/s.</value>
        public Buttons AnalogButtons { get; private set; }

        /// <summary>
        /// Gets or sets the button.
        /// </summary>
        /// <value>The button.</value>
        public Buttons? Button { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
        public bool IsEmpty
        {
            // SecondaryKey is ignored here. A null Button never equals Buttons.None, so a binding
            // without a button is never empty.
            get { return Button == Buttons.None && Key == Keys.None; }
        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        public Keys Key { get; private set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the secondary key.
        /// </summary>
        /// <remarks>
        /// This is used only for TwoWitches, which has key sharing meganics.
        /// </remarks>
        /// <value>The secondary key.</value>
        public Keys SecondaryKey { get; private set; }

        #endregion
        #region Methods

        /// <summary>
        /// Determines whether the given input binding is down.
        /// </summary>
        /// <returns><c>true</c> if the input is down; otherwise, <c>false</c>.</returns>
        public bool IsDown()
        {
            // These overloads check the keyboard only, using both Key and SecondaryKey. An unset
            // SecondaryKey is Keys.None.
            return InputEngine.IsKeyDown(Key) || InputEngine.IsKeyDown(SecondaryKey);
        }

        /// <summary>
        /// Determines whether the given input binding was pressed.
        /// </summary>
        /// <returns><c>true</c> if the input was pressed; otherwise, <c>false</c>.</returns>
        public bool IsPressed()
        {
            return InputEngine.IsKeyPressed(Key) || InputEngine.IsKeyPressed(SecondaryKey);
        }

        /// <summary>
        /// Determines whether the given input binding was released.
        /// </summary>
        /// <returns><c>true</c> if the input was released; otherwise, <c>false</c>.</returns>
        public bool IsReleased()
        {
            return InputEngine.IsKeyReleased(Key) || InputEngine.IsKeyReleased(SecondaryKey);
        }

        /// <summary>
        /// Determines whether the given input binding is down.
        /// </summary>
        /// <returns><c>true</c> if the input is down; otherwise, <c>false</c>.</returns>
        public bool IsDown(PlayerIndex playerIndex)
        {
            // A gamepad button that is down wins. Otherwise only Key is checked, and SecondaryKey
            // is not consulted in the player overloads.
            return Button == null || !InputEngine.IsGamePadButtonDown(Button.Value, playerIndex) ? InputEngine.IsKeyDown(Key) : true;
        }

        /// <summary>
        /// Determines whether the given input binding was pressed.
        /// </summary>
        /// <returns><c>true</c> if the input was pressed; otherwise, <c>false</c>.</returns>
        public bool IsPressed(PlayerIndex playerIndex)
        {
            // Same precedence as IsDown: a pressed gamepad button is enough, otherwise Key
            // decides.
            return Button == null || !InputEngine.IsGamePadButtonPressed(Button.Value, playerIndex) ? InputEngine.IsKeyPressed(Key) : true;
        }

        /// <summary>
        /// Determines whether the given input binding was released.
        /// </summary>
        /// <returns><c>true</c> if the input was released; otherwise, <c>false</c>.</returns>
        public bool IsReleased(PlayerIndex playerIndex)
        {
            // Same precedence: a released gamepad button is enough, otherwise Key decides.
            return Button == null || !InputEngine.IsGamePadButtonReleased(Button.Value, playerIndex) ? InputEngine.IsKeyReleased(Key) : true;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            // The text leaves out SecondaryKey and AnalogButtons.
            if (Button == null)
                return $"{Name} No Button, Key={Key}";
            else
                return $"{Name} Button={Button.Value}, Key={Key}";
        }

        #endregion
    }
}
