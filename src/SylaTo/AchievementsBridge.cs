using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SylaTo
{
	public abstract class AchievementsBridge
	{
		/// <summary>
		/// Gets or sets a value that indicates the time in milliseconds to retry synchronization if fails.
		/// </summary>
		/// <remarks>
		/// The synchronization retry happens only if this method fails, otherwise it don't retry after the time
		/// set by this property. The default value is one minute (60000).
		/// To disable retry, set this property to zero.
		/// </remarks>
		public int SynchronizationRetryInterval { get; set; } = 60000;

		public bool PendingSynchronization { get; private set; }

		protected virtual void OnUpdate(GameTime gameTime) { }

		/// <summary>
		/// Subclasses return true on success. The default false leaves every synchronization
		/// pending.
		/// </summary>
		protected virtual bool SynchronizeCore(AdventureAchievement[] achievements) => false;

		#region Private
		readonly List<AdventureAchievement> pendingAchievements = new List<AdventureAchievement>();
		int retryCooldown;
		#endregion

		#region Public
		public virtual void Initialize() { }

		/// <returns>Returns a value that indicates whether the synchronization is still pending.</returns>
		public bool Synchronize(AdventureAchievement[] achievements)
		{
			if (achievements == null) throw new ArgumentNullException(nameof(achievements));

			// Marked pending before the attempt, so it stays true when SynchronizeCore fails.
			PendingSynchronization = true;
			if (SynchronizeCore(achievements))
			{
				// If success, just clean pending stuff.
				PendingSynchronization = false;
				retryCooldown = 0;
				pendingAchievements.Clear();
			}
			else
			{
				// If failed, then register as pending achievements.
				// Also set cooldown to the next try.
				retryCooldown = SynchronizationRetryInterval;
				// The latest array replaces the pending one rather than merging with it. With a
				// zero interval the cooldown stays 0, so Update never retries.
				pendingAchievements.Clear();
				pendingAchievements.AddRange(achievements);
			}

			return PendingSynchronization;
		}

		public void Update(GameTime gameTime)
		{
			// Update retry cooldown and call synchronization
			if (retryCooldown > 0)
			{
				retryCooldown -= gameTime.ElapsedGameTime.Milliseconds;
				if (retryCooldown <= 0)
				{
					// A copy is passed because Synchronize clears and refills pendingAchievements.
					Synchronize(pendingAchievements.ToArray());
				}
			}

			OnUpdate(gameTime);
		}

		#endregion
	}
}
