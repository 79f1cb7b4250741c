using System;

namespace SylaTo
{
	public sealed class AdventureAchievement
	{
		#region Private
		bool isCompleted;
		#endregion

		public AdventureAchievement(int index, string name)
		{
			if (string.IsNullOrWhiteSpace(name))
				throw new ArgumentException("Name cannot be null, empty or contain white-space only.", nameof(name));

			Index = index;
			Name = name;
		}

		#region Public
		public int Index { get; private set; }

		/// <summary>
		/// Gets or sets a value that indicates whether the achievement is completed.
		/// </summary>
		/// <remarks>
		/// Completing the achievement notifies the current session, unless it is still booting.
		/// </remarks>
		public bool IsCompleted
		{
			get { return isCompleted; }
			set
			{
				// Only a change has an effect, and clearing completion never notifies.
				if (value != isCompleted)
				{
					isCompleted = value;
					// Completions set with no session, or while it is booting, are stored without
					// notification.
					if (isCompleted && GameSession.Current != null && !GameSession.Current.IsBooting)
						GameSession.Current.NotifyAchievementCompletion(this);
				}
			}
		}

		public string Name { get; private set; }
		#endregion
	}
}
