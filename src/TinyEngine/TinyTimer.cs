/*
 * Counts down a duration in milliseconds through per-frame Update calls. Start stores the duration
 * and the callback and marks the timer running. Update adds each frame's milliseconds, and once
 * the total reaches Duration it runs the callback and then stops. Restart reuses the last nonzero
 * duration.
 */
using System;
using Microsoft.Xna.Framework;

namespace TinyEngine
{
	public sealed class TinyTimer
	{
		private int previousDuration;
		public int Duration { get; private set; }
		public int ElapsedTime { get; private set; }

		public bool IsRunning { get { return State == RunningState.Running; } }
		public Action OnComplete { get; private set; }

		public void Restart()
		{
			Start(previousDuration, OnComplete);
		}

		public void Start(int duration)
		{
			Start(duration, null);
		}

		public void Start(int duration, Action onComplete)
		{
			if (duration < 0)
				throw new ArgumentOutOfRangeException("duration", "Duration must be equal or greater than zero.");

			// Stop clears the elapsed time and the callback first, so a zero duration leaves the
			// timer stopped with no callback.
			Stop();

			// If duration is 0, no need to run the timer.
			if (duration == 0)
				return;

			Duration = duration;
			OnComplete = onComplete;
			previousDuration = duration;
			State = RunningState.Running;
		}

		public RunningState State { get; private set; }

		public void Stop()
		{
			State = RunningState.Stopped;
			Duration = 0;
			ElapsedTime = 0;
			OnComplete = null;
		}

		public void Update(GameTime gameTime)
		{
			if (State == RunningState.Stopped)
				return;

			if (ElapsedTime < Duration)
			{
				ElapsedTime += gameTime.ElapsedGameTime.Milliseconds;

				if (ElapsedTime >= Duration)
				{
					if (OnComplete != null)
						OnComplete();
					// This is checked again because the callback may call Start or Restart, which
					// resets ElapsedTime to zero; that new run must not be stopped.
					if (ElapsedTime >= Duration)
						Stop();
				}
			}
		}
	}
}
