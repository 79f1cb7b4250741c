using System;
using System.IO;
using Microsoft.Xna.Framework.Input;
using NineWitches;
using TinyEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class SessionTests
	{
		private readonly GameFixture fixture;

		public SessionTests(GameFixture fixture) => this.fixture = fixture;

		private void Press(Keys key) => fixture.Press(key, 3, 30);

		// New Game boots a session from the shipped Scripts.tsl and AnimationData.xml; its EntryPoint
		// enters the first room with Akiro and the Professor, who talk (Enter closes each bubble), then the A key
		// walks the avatar inside the walk area.
		[Fact]
		public void NewGameEntersTheFirstRoomAndTheAvatarWalks()
		{
			fixture.Invoke(() => TinyGame.Instance.PushScene(new NewGameScene()));
			Assert.True(fixture.StepUntil(() => NWGame.Session is { IsRunning: true, Room: not null }, 1500));
			for (int i = 0; i < 4 && fixture.Invoke(() => NWGame.Session.IsAwaiting); i++)
			{
				Press(Keys.Enter);
				Press(Keys.Enter);
			}
			Assert.False(fixture.Invoke(() => NWGame.Session.IsAwaiting));

			var (room, start) = fixture.Invoke(() =>
			{
				var session = NWGame.Session;
				Assert.Same(session.Akiro, session.Avatar);
				Assert.True(session.Akiro.IsInRoom);
				Assert.True(session.Professor.IsInRoom);
				return (session.Location, session.Akiro.Position);
			});
			Assert.True(room.WalkArea.IsWalkable(start));

			Assert.True(fixture.Hold(Keys.A, () => NWGame.Session.Akiro.PositionX < start.X - 10, 120));

			var end = fixture.Invoke(() => NWGame.Session.Akiro.Position);
			Assert.Equal(start.Y, end.Y);
			Assert.True(room.WalkArea.IsWalkable(end));
		}

		// A mistake in Scripts.tsl stops New Game with the compiler's own message (file, script, line, fault),
		// not the session's complaint that it never booted.
		[Fact]
		public void AScriptErrorSurfacesFromNewGameWithTheCompilersMessage()
		{
			var path = Path.Combine(AppContext.BaseDirectory, "Content", "System", "Scripts.tsl");
			var shipped = File.ReadAllText(path);
			try
			{
				File.WriteAllText(path, shipped + "\n[Routine Broken]\nfrobnicate Akiro\n");
				fixture.Invoke(() => TinyGame.Instance.PushScene(new NewGameScene()));
				var error = Assert.Throws<InvalidOperationException>(() => fixture.Step(1500));
				Assert.EndsWith("Scripts.tsl\nScript: Routine:Broken\nSource Line: frobnicate Akiro\nError: Unrecognized command 'frobnicate'.", error.Message);
			}
			finally
			{
				File.WriteAllText(path, shipped);
				fixture.Invoke(() =>
				{
					NWGame.CloseSession();
					TinyGame.Instance.ClearScenes();
				});
			}
		}
	}
}
