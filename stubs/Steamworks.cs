// Stand-in for the Steamworks.NET library (Steam is a sign-in and platform service that is not rebuilt here).
// Only the members the game calls exist. Achievement names that are set are kept and written to the console
// on StoreStats, so a run shows what was synchronised.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamAPI
	{
		public static bool Init()
		{
			Console.WriteLine("Steam stand-in: started");
			return true;
		}

		public static void RunCallbacks()
		{
		}

		public static void Shutdown()
		{
			Console.WriteLine("Steam stand-in: shut down");
		}
	}

	public static class SteamUserStats
	{
		private static readonly SortedSet<string> achievements = new SortedSet<string>(StringComparer.Ordinal);

		public static bool SetAchievement(string name)
		{
			lock (achievements) achievements.Add(name);
			return true;
		}

		public static bool StoreStats()
		{
			lock (achievements) Console.WriteLine("Steam stand-in: achievements stored: " + string.Join(", ", achievements));
			return true;
		}
	}
}
