namespace SylaTo
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Provides access to platform software and specialized hardware functionality that is not exposed by generic SDK such as MonoGame.
    /// </summary>
    public abstract class GameBridge
    {
        private GamePadStyle gamePadStyle;

        /// <summary>
        /// Initialize an instance of GameBridge.
        /// </summary>
        protected GameBridge(GameBridgeOptions options)
        {
            // HasFlag with the combined mask is true only when both flags are set, so either
            // option alone is accepted and only the pair is rejected.
            if (options.HasFlag(GameBridgeOptions.Keyboard | GameBridgeOptions.DetectControllerDisconnection))
            {
                throw new ArgumentException("Controller disconnection and keyboard are mutually exclusive.", nameof(options));
            }

            // This runs before Options is assigned and calls the overridable DefaultGamePadStyle
            // and IsGamePadStyleAvailable before any subclass constructor body has run. If the
            // default style is not available, construction throws here.
            this.GamePadStyle = this.DefaultGamePadStyle;

            this.Options = options;
        }

        /// <summary>
        /// Gets a value indicating whether the instance can change GamePad style.
        /// </summary>
        /// <value>
        /// true if the instance can change GamePad style; otherwise, false.
        /// </value>
        public bool CanChangeGamePadStyle => this.Options.HasFlag(GameBridgeOptions.GamePadStyles);

        /// <summary>
        /// Gets a value indicating whether the instance can detect the disconnection of a controller that was used by
        /// the OS to run the game and take the appropriate action.
        /// </summary>
        /// <value>
        /// true if the instance can detect controller disconnection; otherwise, false.
        /// </value>
        public bool CanDetectControllerDisconnection => this.Options.HasFlag(GameBridgeOptions.DetectControllerDisconnection);

        /// <summary>
        /// Gets a value indicating whether the instance can switch active user.
        /// </summary>
        /// <value>
        /// true if the instance can switch active user; otherwise, false.
        /// </value>
        public bool CanSwitchActiveUser => this.Options.HasFlag(GameBridgeOptions.SwitchActiveUser);

        /// <summary>
        /// Gets a value indicating whether the instance can use a keyboard as input device to control the character.
        /// </summary>
        /// <value>true if the instance can use a keyboard; otherwise, false.</value>
        public bool CanUseKeyboard => this.Options.HasFlag(GameBridgeOptions.Keyboard);

        /// <summary>
        /// Gets the default GamePad style.
        /// </summary>
        /// <value>
        /// Default GamePad style.
        /// </value>
        public virtual GamePadStyle DefaultGamePadStyle => GamePadStyle.XboxOne;

        /// <summary>
        /// Gets or sets the GamePad style.
        /// </summary>
        /// <value>One of the GamePadStyle values.</value>
        public GamePadStyle GamePadStyle
        {
            get { return this.gamePadStyle; }
            set
            {
                // Assigning the current style again is a no-op and skips the availability check.
                // This also lets construction pass without a check when the default equals the
                // field's zero value.
                if (value != this.gamePadStyle)
                {
                    if (!this.IsGamePadStyleAvailable(value))
                    {
                        throw new ArgumentException(
                            string.Format("The style '{0}' is not available.", value), nameof(value));
                    }

                    this.gamePadStyle = value;
                }
            }
        }

        /// <summary>
        /// Gets the options.
        /// </summary>
        /// <value>
        /// The options.
        /// </value>
        public GameBridgeOptions Options { get; protected set; }

        /// <summary>
        /// Gets an array that represents the available GamePad styles on the platform.
        /// </summary>
        /// <returns>An array of GamePad styles.</returns>
        public GamePadStyle[] GetAvailableGamePadStyles()
        {
            var result = new List<GamePadStyle>();
            // Treats the styles as the values 0 through count minus 1. An enum member with any
            // other underlying value would never be checked or returned.
            for (var s = 0; s < Enum.GetValues(typeof(GamePadStyle)).Length; s++)
            {
                var style = (GamePadStyle)s;
                if (this.IsGamePadStyleAvailable(style))
                {
                    result.Add(style);
                }
            }

            // Returns an empty array when no style is available, never null.
            return result.ToArray();
        }

        /// <summary>
        /// Gets the name of the language configured.
        /// </summary>
        /// <returns>Name of the language configured.</returns>
        public abstract string GetSystemLanguageTag();

        /// <summary>
        /// Determines whether the the specified GamePad style is available.
        /// </summary>
        /// <param name="style">The style to check.</param>
        /// <returns>
        ///   <c>true</c> if the specified GamePad style is available; otherwise, <c>false</c>.
        /// </returns>
        public abstract bool IsGamePadStyleAvailable(GamePadStyle style);

        /// <summary>
        /// Switch the specified user as the current user of the game.
        /// </summary>
        /// <param name="user">Name of the user.</param>
        /// <returns>true is the user has been switched successfully; otherwise, false.</returns>
        public bool SwitchActiveUser(string user)
        {
            // Support is checked before the argument, so an unsupported instance throws
            // NotSupportedException even for a blank user.
            if (!this.CanSwitchActiveUser)
            {
                throw new NotSupportedException("Cannot switch active user.");
            }

            if (string.IsNullOrWhiteSpace(user))
            {
                throw new ArgumentException("Value cannot be null, empty or contain white-spaces only.", nameof(user));
            }

            // Only non-blank names reach the core call. Subclasses that do not override it always
            // get false.
            return this.SwitchActiveUserCore(user);
        }

        /// <summary>
        /// When implemented by a subclass that support swithing active user, classes invoke the method to indicate the platform API to switch to the specified user.
        /// </summary>
        /// <param name="user">Name of the user.</param>
        /// <returns>true is the user has been switched successfully; otherwise, false.</returns>
        protected virtual bool SwitchActiveUserCore(string user) => false;
    }
}
