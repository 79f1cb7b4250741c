using Microsoft.Xna.Framework;
using Steamworks;
using SylaTo;

namespace NineWitches
{
	/// <summary>
	/// The desktop game: sets the platform bridges, starts Steam, then runs the game.
	/// </summary>
	public sealed class PlatformNWGame : NWGame
	{
		/// <summary>
		/// Gets a value indicating whether Steam was started; without it achievements are not synchronized.
		/// </summary>
		public static bool IsSteamRunning { get; private set; }

		public static void Main()
		{
			// The bridges must be set before the game object exists.
			PlatformBridge.GameBridge = new PlatformGameBridge();
			PlatformBridge.IOBridge = new PlatformIOBridge();
			PlatformBridge.AchievementsBridge = new PlatformAchievementsBridge();

			IsSteamRunning = SteamAPI.Init();
			try
			{
				using (var game = new PlatformNWGame())
				{
					game.Run();
				}
			}
			finally
			{
				if (IsSteamRunning)
				{
					SteamAPI.Shutdown();
					IsSteamRunning = false;
				}
			}
		}

		protected override void Update(GameTime gameTime)
		{
			if (IsSteamRunning)
			{
				SteamAPI.RunCallbacks();
			}

			base.Update(gameTime);
		}
	}
}
