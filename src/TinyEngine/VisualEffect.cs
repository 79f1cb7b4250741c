using Microsoft.Xna.Framework;

namespace TinyEngine
{
	/// <summary>
	/// Represents a visual effect that may be composed by multiple elements (like particle) and may be animated/changes over time.
	/// </summary>
	public abstract class VisualEffect : GameObject, IPoolable
	{
		/// <summary>
		/// This is null until the first RegisterParticles call and grows by one slot per call.
		/// Every loop below checks it for null.
		/// </summary>
		ParticleEffect[] particleList;

		/// <summary>
		/// Get the draw order and layer of the visual effect.
		/// </summary>
		public VisualEffectDrawOrder DrawOrder { get; set; }

		/// <summary>
		/// Returns a value indicating whether the effect can be reused.
		/// </summary>
		public bool IsReusable
		{
			// It means to be false if is running, otherwise true
			get { return !IsRunning; }
		}

		/// <summary>
		/// Returns a value indicating whether the effect is running.
		/// </summary>
		public bool IsRunning { get; private set; }

		/// <summary>
		/// Returns a value indicating whether the effect is completed.
		/// </summary>
		protected virtual bool IsCompleted()
		{
			// If there isn't any particles registered just return true (is completed)
			if (particleList == null) return true;

			// Check each particle in the list
			for (int i = 0; i < particleList.Length; i++)
				// If one is running return false (not finished yet)
				if (particleList[i].IsRunning) return false;

			// If we here no particle are in running state
			return true;
		}

		/// <summary>
		/// Executed while drawing the game object.
		/// </summary>
		/// <param name="gameTime">Time elapsed since the last call to Draw.</param>
		protected override void OnDraw(GameTime gameTime)
		{
			base.OnDraw(gameTime);

			if (particleList != null)
				for (int i = 0; i < particleList.Length; i++)
					particleList[i].Draw(gameTime);
		}

		/// <summary>
		/// Execute when the effect is started.
		/// </summary>
		protected virtual void OnStart()
		{
		}

		/// <summary>
		/// Execute when the effect is stopped.
		/// </summary>
		protected virtual void OnStop()
		{
		}

		/// <summary>
		/// Executed while updating the game object.
		/// </summary>
		/// <param name="gameTime">Time elapsed since the last call to Update.</param>
		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);

			if (particleList != null)
				for (int i = 0; i < particleList.Length; i++)
					particleList[i].Update(gameTime);

			// Checked after the particles update, so the effect stops on the same frame its last
			// particle finishes.
			if (IsRunning && IsCompleted())
				Stop();
		}

		/// <summary>
		/// Register a particle so it can be automatically updated and controlled by this entity.
		/// </summary>
		/// <param name="particles">Deferred instance of the Particle object.</param>
		protected void RegisterParticles(ParticleEffect particles)
		{
			// If this particle is already in the list, there is nothing to register
			if (particleList != null && System.Array.IndexOf<ParticleEffect>(particleList, particles) != -1)
				return;

			// Resize list
			if (particleList == null)
				particleList = new ParticleEffect[1];
			else
				System.Array.Resize<ParticleEffect>(ref particleList, particleList.Length + 1);

			// Register it in the new slot
			particleList[particleList.Length - 1] = particles ?? throw new System.ArgumentNullException(nameof(particles));
		}

		#region IPoolable Members

		/// <summary>
		/// This method is called before this instance will be re-used by an object pool.
		/// </summary>
		public void ResetForReuse()
		{
			// The draw order is reset before the pool hands this instance out again. Stop does
			// nothing if the effect is not running.
			DrawOrder = VisualEffectDrawOrder.Front;
			Stop();
		}
		#endregion

		/// <summary>
		/// Starts the effect.
		/// </summary>
		public void Start()
		{
			// Restarting a running effect runs OnStop first, so overrides always see a stop before
			// the next start.
			if (IsRunning)
				Stop();

			// Set before OnStart so overrides already see the effect as running.
			IsRunning = true;

			OnStart();

            if (particleList != null)
                for (int i = 0; i < particleList.Length; i++)
                    particleList[i].Start();
		}

		/// <summary>
		/// Stops the effect.
		/// </summary>
		public void Stop()
		{
			// OnStop and the particle stops run at most once per start.
			if (!IsRunning)
				return;

			// Cleared before OnStop, so an override that calls Stop again returns at once.
			IsRunning = false;
			OnStop();

            if (particleList != null)
                for (int i = 0; i < particleList.Length; i++)
                    particleList[i].Stop();
		}
	}
}
