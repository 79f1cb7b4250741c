/*
 * Pushes each completed adventure achievement to Steam and stores the stats, returning false
 * without touching Steam when it isn't running.
 */
using Steamworks;
using System;
using SylaTo;

namespace NineWitches
{
	internal sealed class PlatformAchievementsBridge : AchievementsBridge
	{
		protected override bool SynchronizeCore(AdventureAchievement[] achievements)
		{
			if (!PlatformNWGame.IsSteamRunning)
			{
				return false;
			}

			foreach (var achievement in achievements)
			{
				if (achievement.IsCompleted)
				{
					// Index is zero-based, so index 0 sets the achievement named Achievement_1.
					var apiName = string.Format("Achievement_{0}", achievement.Index + 1);
					SteamUserStats.SetAchievement(apiName);
				}
			}

			return SteamUserStats.StoreStats();
		}
	}
}
