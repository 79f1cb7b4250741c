using Microsoft.Xna.Framework;

namespace TinyEngine
{
    /// <summary>
    /// Handles various input actions.
    /// </summary>
    public class InputHandler : IInputHandler
    {
        #region Properties

        /// <summary>
        /// Gets a value indicating whether this instance can handle input.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can handle input; otherwise, <c>false</c>.
        /// </value>
        public virtual bool CanHandleInput { get => true; }

        #endregion
        #region Methods

        /// <summary>
        /// Handles game input.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <returns>The input handle result.</returns>
        public InputHandleResult HandleInput(GameTime gameTime) 
            => CanHandleInput ? OnHandleInput(gameTime) : InputHandleResult.Unhandled;

        /// <summary>
        /// Called when the handler should handle the input.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <returns>The input handle result.</returns>
        protected virtual InputHandleResult OnHandleInput(GameTime gameTime) => InputHandleResult.Unhandled;

        #endregion
    }
}
