using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NineWitches;
using NineWitches.Locations;
using SylaTo;
using TinyEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Saving, loading, auto-save, leaving, game over, credits, achievements.</summary>
	[Collection("Game")]
	public class SaveAndSessionTests
	{
		private readonly GameFixture fixture;

		public SaveAndSessionTests(GameFixture fixture) => this.fixture = fixture;

		private string DataFile(string name) => Path.Combine(fixture.DataDirectory, name);

		// No input is taken while a scene fades, nor for 100 ms after a scene is popped.
		private void Press(Keys key)
		{
			Assert.True(fixture.StepUntil(() => !TinyGame.Instance.CurrentScene.IsScreenTransitionRunning && !InputEngine.IsSuspended, 300));
			fixture.Press(key, 1, 1);
		}

		private void DeleteSaves()
		{
			foreach (var file in Directory.Exists(fixture.DataDirectory) ? Directory.GetFiles(fixture.DataDirectory, "SaveGame*") : Array.Empty<string>())
				File.Delete(file);
		}

		private static void Outcome(GameSession session, string target, string verb = null) =>
			session.BeginOutcome(session.ScriptLibrary.GetOutcome(target, null, verb), session.GetEntity<Thing>(target));

		// The player closes speech bubbles.
		private bool StepUntil(Func<bool> condition, int frames) => fixture.StepUntilClosingBubbles(condition, frames);

		// Runs frames until a session other than the given one has entered a room and awaits nothing.
		private NWSession AwaitNextSession(NWSession old, int frames = 1500) =>
			StepUntil(() => NWGame.Session is { IsRunning: true, Room: not null, IsAwaiting: false } s && s != old, frames) ? fixture.Invoke(() => NWGame.Session) : null;

		// From the pause menu (Esc) the game is saved to slot 1 (Enter, Enter) and loaded back
		// from it (Esc, Load Game, Right, Enter); the room, positions, inventory, tags and the combat difficulty come
		// back, and the difficulty stays offered (AllowHellGag is false from the session script).
		[Fact]
		public void SavingToASlotFromThePauseMenuAndLoadingItBackRestoresTheGame()
		{
			DeleteSaves();
			var session = NewGame.Start(fixture);
			fixture.Invoke(() =>
			{
				session.Akiro.Position = new Vector2(60, 150);
				session.Akiro.Inventory.Add(session.Coin);
				session.TinyScript.GetTag("MetHermann").Value = true;
				session.CombatDifficulty = CombatDifficulty.Easy;
				session.Chapter = 2;
			});
			Press(Keys.Escape);
			Assert.IsType<PauseMenuScene>(fixture.Invoke(() => TinyGame.Instance.CurrentScene));
			Press(Keys.Enter);
			Press(Keys.Enter);
			Assert.True(StepUntil(() => session.SaveFileName == "SaveGame1.sav" && TinyGame.Instance.CurrentScene == session, 900));
			Assert.True(File.Exists(DataFile("SaveGame1.scr")));
			var info = fixture.Invoke(() => PlatformBridge.IOBridge.GetSaveFileInfo("SaveGame1.sav"));
			Assert.Equal(SaveFile.CurrentVersion.Major, info.Version.Major);
			Assert.Equal(2, info.Chapter);

			Press(Keys.Escape);
			Press(Keys.Down);
			Press(Keys.Enter);
			Press(Keys.Right);
			// The select glyph moves to the slot for 300 ms; the slot scene takes no input meanwhile.
			fixture.Step(30);
			Press(Keys.Enter);
			var loaded = AwaitNextSession(session);
			Assert.NotNull(loaded);
			fixture.Invoke(() =>
			{
				Assert.False(loaded.IsNewSession);
				Assert.Equal("SaveGame1.sav", loaded.SaveFileName);
				Assert.Equal("Hall", loaded.Room.Name);
				Assert.Equal(new Vector2(60, 150), loaded.Akiro.Position);
				Assert.Same(loaded.Akiro, loaded.Coin.Parent);
				Assert.True(loaded.TinyScript.GetTag("MetHermann").Value);
				Assert.Equal(CombatDifficulty.Easy, loaded.CombatDifficulty);
				Assert.Equal(2, loaded.Chapter);
				Assert.False(loaded.AllowHellGag);
			});

			// A save made just before the session closes is still written whole.
			fixture.Invoke(() =>
			{
				loaded.Akiro.Position = new Vector2(80, 150);
				Assert.True(loaded.Save(2));
				NWGame.CloseSession();
			});
			fixture.Step(60);
			fixture.Invoke(() =>
			{
				NWGame.LoadSession("SaveGame2.sav");
				Assert.False(NWGame.Session.IsNewSession);
				Assert.Equal(new Vector2(80, 150), NWGame.Session.Akiro.Position);
			});
		}

		// A save whose major version the session does not accept (or a missing one) starts a new game.
		[Theory]
		[InlineData("0.1")]
		[InlineData(null)]
		public void ASaveOfAnotherMajorVersionStartsANewGame(string version)
		{
			DeleteSaves();
			if (version != null)
			{
				Directory.CreateDirectory(fixture.DataDirectory);
				File.WriteAllText(DataFile("SaveGame4.sav"), "<GameSession Version=\"" + version + "\" Room=\"Yard\" Chapter=\"3\" />");
			}

			fixture.Invoke(() =>
			{
				NWGame.CloseSession();
				TinyGame.Instance.ClearScenes();
				NWGame.LoadSession("SaveGame4.sav");
				Assert.True(NWGame.Session.IsNewSession);
				Assert.Null(NWGame.Session.SaveFileName);
				NWGame.Session.PushScene();
				NWGame.Session.Run();
			});
			Assert.True(StepUntil(() => NWGame.Session.Room != null && !NWGame.Session.IsAwaiting, 1200));
			Assert.Equal("Hall", fixture.Invoke(() => NWGame.Session.Room.Name));
		}

		// An outcome that ends before the auto-save interval (180 s of play) has passed saves nothing; once it
		// has passed, the next ended outcome writes slot 0; entering the yard runs save-game, which writes it at once.
		[Fact]
		public void AutoSaveWritesSlotZeroAfterTheIntervalAndOnSaveGame()
		{
			DeleteSaves();
			var session = NewGame.Start(fixture);
			void LookAtHermann(string expected)
			{
				fixture.Invoke(() => Outcome(session, "Hermann", "LookAt"));
				Assert.True(StepUntil(() => session.State == GameSessionState.Idle && !session.IsSaving && session.SaveFileName == expected, 600));
			}

			LookAtHermann(null);
			fixture.Step(10);
			Assert.False(File.Exists(DataFile("SaveGame0.sav")));

			// The interval has passed: the cooldown is what the session counts it down in.
			fixture.Invoke(() => typeof(GameSession).GetField("autoSaveCooldown", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(session, 0));
			LookAtHermann("SaveGame0.sav");
			Assert.True(File.Exists(DataFile("SaveGame0.scr")));

			File.Delete(DataFile("SaveGame0.sav"));
			fixture.Invoke(() => Outcome(session, "HallExit"));
			Assert.True(StepUntil(() => session.Room?.Name == "Yard" && File.Exists(DataFile("SaveGame0.sav")) && !session.IsSaving, 600));
			Assert.Equal("Yard", fixture.Invoke(() => session.Room.Name));
		}

		// Esc opens the pause menu; Exit to Main Menu and Accept close the session and show the title.
		[Fact]
		public void ExitToMainMenuFromThePauseMenuClosesTheSession()
		{
			NewGame.Start(fixture);
			Press(Keys.Escape);
			for (int i = 0; i < 4; i++)
				Press(Keys.Down);
			Press(Keys.Enter);
			Assert.IsType<MessageBoxScene>(fixture.Invoke(() => TinyGame.Instance.CurrentScene));
			Press(Keys.Enter);
			Assert.True(StepUntil(() => TinyGame.Instance.CurrentScene is MainTitleScene, 300));
			Assert.Null(fixture.Invoke(() => NWGame.Session));
		}

		// The avatar's death runs the GameOver routine, whose restart-session reloads the last save
		// (the auto-save of the yard) and keeps the difficulty chosen since; with no save it starts a new game.
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void DeathRestartsFromTheLastSaveKeepingTheDifficulty(bool saved)
		{
			DeleteSaves();
			var session = NewGame.Start(fixture);
			if (saved)
			{
				fixture.Invoke(() => Outcome(session, "HallExit"));
				Assert.True(StepUntil(() => session.SaveFileName == "SaveGame0.sav", 600));
			}

			fixture.Invoke(() =>
			{
				session.CombatDifficulty = CombatDifficulty.Easy;
				session.Akiro.Die(new DamageStats(session.Professor, false));
				Assert.True(session.IsGameOver);
			});
			var restarted = AwaitNextSession(session);
			Assert.NotNull(restarted);
			fixture.Invoke(() =>
			{
				Assert.Equal(saved ? "Yard" : "Hall", restarted.Room.Name);
				Assert.Equal(!saved, restarted.IsNewSession);
				Assert.False(restarted.IsGameOver);
				Assert.Equal(CombatDifficulty.Easy, restarted.CombatDifficulty);
			});
		}

		// The exit at the left of the hall leads to the closing-credits location; the credits scroll, then
		// exit-session returns to the title.
		[Fact]
		public void TheEndRoomRollsTheCreditsThenReturnsToTheTitle()
		{
			var session = NewGame.Start(fixture);
			fixture.Invoke(() => Outcome(session, "HallEnd"));
			Assert.True(StepUntil(() => session.Room is ClosingCreditsLocation { IsShowingCredits: true }, 300));
			Assert.True(StepUntil(() => TinyGame.Instance.CurrentScene is MainTitleScene, 2400));
			Assert.Null(fixture.Invoke(() => NWGame.Session));
		}

		// Meeting Hermann synchronises achievements: the SynchronizeAchievements routine completes the one
		// his tag stands for, which is sent to the Steam stand-in as Achievement_<index+1>; without Steam the
		// synchronisation stays pending (and is retried later).
		[Fact]
		public void CompletedAchievementsAreSynchronisedWithSteam()
		{
			var session = NewGame.Start(fixture);
			var steam = typeof(PlatformNWGame).GetProperty(nameof(PlatformNWGame.IsSteamRunning));
			var output = new StringWriter();
			var console = Console.Out;
			Console.SetOut(output);
			try
			{
				fixture.Invoke(() => session.DeclareAchievement("Later"));
				fixture.Invoke(() => Outcome(session, "Hermann"));
				Assert.True(StepUntil(() => session.GetAchievement("MetHermann").IsCompleted, 300));
				fixture.Invoke(() =>
				{
					Assert.True(PlatformBridge.AchievementsBridge.PendingSynchronization);
					steam.SetValue(null, true);
					session.SynchronizeAchievements();
					Assert.False(PlatformBridge.AchievementsBridge.PendingSynchronization);
				});
			}
			finally
			{
				steam.SetValue(null, false);
				Console.SetOut(console);
			}

			Assert.Contains("achievements stored: Achievement_1", output.ToString());
			Assert.DoesNotContain("Achievement_2", output.ToString());
		}
	}
}
