using System;
using Microsoft.Xna.Framework;

namespace TinyEngine
{
	/// <summary>
	/// Subclasses supply State and the animation through the On* hooks; this base applies audio
	/// fades and fires completion once per run.
	/// </summary>
	public abstract class Transition
	{
		private Action onComplete;
		private bool onCompleteDone;

		public int DefaultDuration { get; set; } = 1000;

		/// <summary>
		/// What sound behavior should be applied automatically when the transition starts.
		/// </summary>
		public TransitionAudioBehaviors AudioBehavior { get; protected set; }

		public void Draw(GameTime gameTime)
		{
			OnDraw(gameTime);
		}

		public int Duration { get; private set; }

		public TransitionMode Mode { get; private set; }

		public bool IsRunning { get { return State == TransitionState.TowardIn || State == TransitionState.TowardOut; } }

		/// <summary>
		/// Stops and immediatly resets the transition to its initial state.
		/// </summary>
		public void Reset()
		{
			// Returns false and does nothing when the transition is already fully out.
			Start(TransitionMode.Out, 0);
		}

		/// <summary>
		/// Start the transition
		/// </summary>
		/// <param name="mode">Mode of the transition</param>
		/// <returns>Transition was started</returns>
		public bool Start(TransitionMode mode)
		{
			return Start(mode, DefaultDuration);
		}

		/// <summary>
		/// Start the transition
		/// </summary>
		/// <param name="mode">Mode of the transition</param>
		/// <returns>Transition was started</returns>
		public bool Start(TransitionMode mode, TransitionAudioBehaviors audioBehaviors)
		{
			return Start(mode, DefaultDuration, audioBehaviors);
		}

		/// <summary>
		/// Start the transition
		/// </summary>
		/// <param name="mode">Mode of the transition</param>
		/// <param name="duration">Duration of the transition</param>
		/// <returns>Transition was started</returns>
		public bool Start(TransitionMode mode, int duration)
		{
			return Start(mode, duration, TransitionAudioBehaviors.None, null);
		}

		/// <summary>
		/// Start the transition
		/// </summary>
		/// <param name="mode">Mode of the transition</param>
		/// <param name="duration">Duration of the transition</param>
		/// <param name="audioBehaviors">Specify what audio behavior to trigger during the transition</param>
		/// <returns>Transition was started</returns>
		public bool Start(TransitionMode mode, int duration, TransitionAudioBehaviors audioBehaviors)
		{
			return Start(mode, duration, audioBehaviors, null);
		}

		/// <summary>
		/// Start the transition
		/// </summary>
		/// <param name="mode">Mode of the transition</param>
		/// <param name="duration">Duration of the transition</param>
		/// <param name="audioBehaviors">Specify what audio behavior to trigger during the transition</param>
		/// <param name="onComplete">Action to execute when the transition ends.</param>
		/// <returns>Transition was started</returns>
		public bool Start(TransitionMode mode, int duration, TransitionAudioBehaviors audioBehaviors, Action onComplete)
		{
			// Starting toward the state already reached is refused, leaving hooks, fades and the
			// pending callback untouched. Reversing mid-run is allowed and replaces the pending
			// callback.
			if (mode == TransitionMode.In && State == TransitionState.In)
				return false;
			if (mode == TransitionMode.Out && State == TransitionState.Out)
				return false;

			Mode = mode;
			this.onComplete = onComplete;
			Duration = duration;
			AudioBehavior = audioBehaviors;

			OnStart(mode, duration, audioBehaviors);

			// Fading
			if (mode == TransitionMode.Out)
			{
				if (audioBehaviors.HasFlag(TransitionAudioBehaviors.FadeMusic))
					SoundEngine.FadeIn(MasterVolume.Music, duration);
				if (audioBehaviors.HasFlag(TransitionAudioBehaviors.FadeSounds))
					SoundEngine.FadeIn(MasterVolume.Sound, duration);
			}
			else
			{
				if (audioBehaviors.HasFlag(TransitionAudioBehaviors.FadeMusic))
					SoundEngine.FadeOut(MasterVolume.Music, duration);
				if (audioBehaviors.HasFlag(TransitionAudioBehaviors.FadeSounds))
					SoundEngine.FadeOut(MasterVolume.Sound, duration);
			}

			// Re-arms completion so the next Update that finds the transition not running fires
			// it.
			onCompleteDone = false;

			return true;
		}

		public abstract TransitionState State { get; }

		/// <summary>
		/// Stops the transition.
		/// </summary>
		public void Stop()
		{
			// OnStop must move State out of TowardIn and TowardOut, or Update keeps calling
			// OnUpdate and completion never fires.
			if (IsRunning)
				OnStop();
		}

		public void Update(GameTime gameTime)
		{
			if (IsRunning)
			{
				OnUpdate(gameTime);
			}
			else
			{
				// The flag is also false before any Start, so a new transition reports completion
				// on its first idle Update.
				if (!onCompleteDone)
				{
					// Set before the callbacks so completion fires only once until the next Start.
					onCompleteDone = true;
					// The subclass hook runs before the caller's callback.
					OnComplete();
					onComplete?.Invoke();
					onComplete = null;
				}
			}
		}

		protected virtual void OnComplete()
		{
		}

		protected virtual void OnDraw(GameTime gameTime)
		{
		}

		protected virtual void OnStart(TransitionMode mode, int duration, TransitionAudioBehaviors audioBehaviors)
		{
		}

		protected virtual void OnStop()
		{
		}

		protected virtual void OnUpdate(GameTime gameTime)
		{
		}
	}
}
