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

		// The splash chain runs from the start to press-to-start, and a key press opens the main title.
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

			// A key held down.
			Assert.True(fixture.Hold(Keys.Enter, () => TinyGame.Instance.CurrentScene is MainTitleScene, 600));
		}
	}
}
