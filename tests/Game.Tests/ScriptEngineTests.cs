using System;
using System.IO;
using Microsoft.Xna.Framework;
using SylaTo;
using SylaTo.Scripting;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// A session that boots (New) from a scripts text of the test. NWSession reads the shipped Scripts.tsl and
	/// needs the whole cast, so this plain GameSession compiles the text with the same TinyScript registry
	/// (the one game assembly). TitleContainer takes relative paths only: the files go to a folder of their own
	/// beside the tests. Game classes touch the game, so use it inside GameFixture.Invoke.
	/// </summary>
	internal sealed class ScriptTestSession : GameSession
	{
		private readonly string folder;

		private ScriptTestSession(string systemPath)
			: base(systemPath, null)
		{
			folder = Path.Combine(AppContext.BaseDirectory, systemPath);
		}

		public static ScriptTestSession Boot(string scripts)
		{
			// Only one session can exist: drop any left by another test.
			Current?.Dispose();
			var systemPath = "ScriptTests-" + Guid.NewGuid().ToString("N");
			var folder = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, systemPath)).FullName;
			File.WriteAllText(Path.Combine(folder, "AnimationData.xml"), "<AnimationData />");
			File.WriteAllText(Path.Combine(folder, "Scripts.tsl"), scripts);
			var session = new ScriptTestSession(systemPath);
			try
			{
				session.New();
			}
			catch
			{
				session.Dispose();
				throw;
			}

			return session;
		}

		/// <summary>The message of the error booting the text raises.</summary>
		public static string BootError(string scripts)
		{
			var error = Assert.Throws<InvalidOperationException>(() => Boot(scripts).Dispose());
			return error.Message;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
		}
	}

	[Collection("Game")]
	public class ScriptEngineTests
	{
		private const string Text = @"
// a comment line
[Session]
constant %Wide 640

[Room Hall Location]
=> DefaultWidth = %Wide

[Thing Lamp Thing25D]
=> Speed = 2

[Routine Walk]
position-tween Lamp style Linear to 10,0 duration 100 await
=> Hall.DefaultWidth = 1

[Routine Pick]
if Lamp.Speed == 2
	=> Hall.DefaultWidth = 10
else
	=> Hall.DefaultWidth = 20
endif

[Outcome Lamp]
=> Speed = 4
";

		private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(60));

		private readonly GameFixture fixture;

		public ScriptEngineTests(GameFixture fixture)
		{
			this.fixture = fixture;
		}

		[Fact]
		public void CompiledScriptsRunThroughTheMachine()
		{
			fixture.Invoke(() =>
			{
				using var session = ScriptTestSession.Boot(Text);
				var hall = session.GetEntity<Room>("Hall");
				var lamp = session.GetEntity<Thing>("Lamp");
				Assert.Equal(640, hall.DefaultWidth);
				Assert.Equal(2f, lamp.Speed);

				// The awaited tween holds the script until it ends.
				var walk = session.ScriptLibrary.GetRoutine("Walk");
				session.ScriptMachine.DoScript(walk);
				Assert.True(session.ScriptMachine.IsExecuting(walk));
				Assert.Equal(640, hall.DefaultWidth);
				session.ScriptMachine.Update(Frame);
				Assert.Equal(640, hall.DefaultWidth);
				lamp.Tweens.Update(Frame);
				lamp.Tweens.Update(Frame);
				session.ScriptMachine.Update(Frame);
				Assert.Equal(1, hall.DefaultWidth);
				Assert.Equal(new Vector2(10, 0), lamp.Position);
				Assert.False(session.ScriptMachine.IsExecuting(walk));
				Assert.True(walk.IsCompleted);

				var pick = session.ScriptLibrary.GetRoutine("Pick");
				session.ScriptMachine.DoScript(pick);
				Assert.Equal(10, hall.DefaultWidth);

				// "this" of the outcome is its target.
				session.ScriptMachine.DoScript(session.ScriptLibrary.GetOutcome("Lamp"));
				Assert.Equal(4f, lamp.Speed);
				session.ScriptMachine.DoScript(pick);
				Assert.Equal(20, hall.DefaultWidth);
			});
		}

		[Theory]
		[InlineData("frobnicate Lamp", "Unrecognized command 'frobnicate'.")]
		[InlineData("=> Lamp.Nope = 1", "The 'Nope' property does not exist or is not supported by the scripting engine.")]
		public void ErrorsNameTheSourceLine(string line, string error)
		{
			var message = fixture.Invoke(() => ScriptTestSession.BootError("[Thing Lamp Thing25D]\n[Routine Bad]\n" + line + "\n"));
			Assert.EndsWith("Scripts.tsl\nScript: Routine:Bad\nSource Line: " + line + "\nError: " + error, message);
		}

		[Fact]
		public void UnclosedIfIsRejected()
		{
			var message = fixture.Invoke(() => ScriptTestSession.BootError("[Thing Lamp Thing25D]\n[Routine Bad]\nif Lamp.Speed == 2\n"));
			Assert.EndsWith("Error: An 'if' has no matching 'endif'.", message);
		}
	}
}
