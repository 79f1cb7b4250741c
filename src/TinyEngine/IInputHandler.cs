/*
 * Input handling contract: a handler reports whether it can handle input, and each call returns
 * Handled or Unhandled.
 */
using Microsoft.Xna.Framework;

namespace TinyEngine
{
	public enum InputHandleResult
	{
		Handled,
		Unhandled,
	}

	public interface IInputHandler
	{
		bool CanHandleInput { get; }
		InputHandleResult HandleInput(GameTime gameTime);
	}
}
