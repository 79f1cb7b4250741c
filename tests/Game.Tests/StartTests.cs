using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using NineWitches;
using NineWitches.Menus;
using TinyEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class StartTests
	{
		private readonly GameFixture fixture;

		public StartTests(GameFixture fixture) => this.fixture = fixture;

		// Job 1-3: the splash chain runs from the start to press-to-start, and a key press opens the main title.
		[Fact]
		public void StartReachesTheMainTitle()
		{
			fixture.Invoke(() =>
			{
				NWGame.CloseSession();
				TinyGame.Instance.ClearScenes();
				// The chain NWGame.Initialize pushes at the start.
				var publisher = new SplashVideoScene("Publisher");
				var developer = new SplashVideoScene("Developer");
				var advice = new GamePadAdviceScene { Duration = 3600, StartDelay = 500, NextScene = new PressToStartScene() };
				publisher.NextScene = developer;
				developer.NextScene = advice;
				publisher.PushScene();
			});
			Assert.True(fixture.StepUntil(() => TinyGame.Instance.CurrentScene is PressToStartScene, 2000));

			// A key held down: MonoGame's SDL platform keeps the keys down in the list Keyboard.GetState reads.
			var keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			fixture.Invoke(() => keys.Add(Keys.Enter));
			try
			{
				Assert.True(fixture.StepUntil(() => TinyGame.Instance.CurrentScene is MainTitleScene, 600));
			}
			finally
			{
				fixture.Invoke(() => keys.Remove(Keys.Enter));
			}
		}
	}
}
