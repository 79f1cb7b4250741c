/*
 * A controller interface over a host Thing and a state interface with Enter, Exit, Update and
 * ShouldTransitionTo. Both expose AllowInteractions, and the controller also exposes its current
 * state and can pause transitions for a given number of milliseconds.
 */
using Microsoft.Xna.Framework;

namespace SylaTo
{
	public interface IThingController
	{
		bool AllowInteractions { get; }
		IThingControllerState CurrentState { get; }
		Thing Host { get; }
		bool IsRunning { get; }
		void PauseStateTransition(int milliseconds);
		bool Start();
		void Stop();
		void Update(GameTime gameTime);
	}

	public interface IThingControllerState
	{
		bool AllowInteractions { get; }
		void Enter();
		void Exit();
		IThingControllerState ShouldTransitionTo();
		void Update(GameTime gameTime);
	}
}
