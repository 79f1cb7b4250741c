using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using NineWitches;
using SylaTo;
using SylaTo.Scripting;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each group of statements runs from a script through the real ScriptLibrary and ScriptMachine.
	/// </summary>
	[Collection("Game")]
	public class StatementTests
	{
		private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(60));

		private readonly GameFixture fixture;

		public StatementTests(GameFixture fixture) => this.fixture = fixture;

		/// <summary>
		/// Compiles lines against the current session as the library compiles a script of the type and name
		/// (the game's own statements need the real NWSession), then awaits it as the game awaits an outcome.
		/// </summary>
		private static Script Run(ScriptType type, string name, string text)
		{
			var script = new Script(type, name, "StatementTests");
			foreach (var line in text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
			{
				script.AddLine(line, Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value).ToArray());
			}

			script.Compile();
			GameSession.Current.AwaitScript(script);
			return script;
		}

		// Branching on states, tags, entities, parents, dice and running routines; property sets,
		// invoke, random numbers, return and restart.
		[Fact]
		public void FlowAndStateStatementsRun()
		{
			fixture.Invoke(() =>
			{
				using var session = ScriptTestSession.Boot(@"
[Session]
tag Met = false
[Thing Lamp Thing25D]
declare-state Lit
=> Speed = 2
[Thing Box Thing25D]
[Routine Flow]
set-state Lamp to Lit
if-state Lamp == Lit
set-tag Met to true
endif
if-tag Met
=> Lamp.Speed += 1
endif
if-entity Lamp != Box
=> Lamp.Speed += 1
endif
if-parent Lamp == Box
=> Lamp.Speed = 0
endif
if-roll d6 <= 6
=> Lamp.Speed += 1
endif
if-running Flow == true
=> Lamp.Speed += 1
endif
generate-random-number 7 to 7
invoke Session.GameOver()
return
=> Lamp.Speed = 0
[Routine Loop]
=> Box.Speed += 1
restart
");
				var lamp = session.GetEntity<Thing>("Lamp");
				var box = session.GetEntity<Thing>("Box");
				session.ScriptMachine.DoScript(session.ScriptLibrary.GetRoutine("Flow"));
				Assert.Equal("Lit", lamp.State);
				Assert.True(session.EvaluateTags(new[] { "Met" }));
				Assert.Equal(6f, lamp.Speed);
				Assert.Equal(7, session.RandomNumber);
				Assert.True(session.IsGameOver);

				// A restart goes on at the next update.
				var speed = box.Speed;
				var loop = session.ScriptLibrary.GetRoutine("Loop");
				session.ScriptMachine.DoScript(loop);
				session.ScriptMachine.Update(Frame);
				Assert.Equal(speed + 2, box.Speed);
				Assert.True(session.ScriptMachine.IsExecuting(loop));
			});
		}

		// Rooms, things and dynamic things declare their areas, exits, frames and instances while the
		// session starts.
		[Fact]
		public void DeclarationStatementsRegisterAtCompile()
		{
			fixture.Invoke(() =>
			{
				using var session = ScriptTestSession.Boot(@"
[Room Hall IndoorLocation]
declare-walk-area Floor polygon 0,100;300,100;300,180;0,180
declare-collider Pillar polygon 100,120;120,120;120,140 #level:1
declare-light-area Glow direction Left color 255,200,100 polygon 0,0;50,0;50,50 #hidden
declare-trigger-area Gate routine Ambush polygon 200,100;250,100;250,180 #once
declare-weather-area Sky polygon 0,0;300,0;300,50
[Room Yard OutdoorLocation]
[Thing Door Exit]
connect this to Yard at 30,150 #orientation:Left
set-interaction-frame 1,2,3,4 #absolute
[Thing Coin InventoryObject Instantiable]
[DynamicThings]
new-thing Coin*1 #parent:Hall #position:5,6
[Routine Ambush]
");
				var hall = session.GetEntity<NineWitches.Location>("Hall");
				Assert.Equal("Floor", hall.WalkArea.Name);
				Assert.NotNull(hall.WalkArea.GetCollider("Pillar"));
				Assert.False(hall.LightAreas.Find("Glow").IsVisible);
				Assert.True(hall.TriggerAreas.Find("Gate").Once);
				Assert.True(hall.WeatherAreas.Contains(100, 10));

				var door = session.GetEntity<NineWitches.Connection>("Door");
				Assert.Same(session.GetEntity<Room>("Yard"), door.NextLocation);
				Assert.Equal(new Vector2(30, 150), door.NextLocationPosition);
				Assert.Equal(NineWitches.LocationOrientation.Left, door.NextLocationOrientation);
				Assert.Equal(new Rectangle(1, 2, 3, 4), ((NineWitches.InteractiveThing)door).InteractionFrameArea);

				var coin = session.GetEntity<Thing>("Coin*1");
				Assert.Same(hall, coin.Parent);
				Assert.Equal(new Vector2(5, 6), coin.Position);
				Assert.Null(session.GetEntity("Coin"));
			});
		}

		// With the game's own declarations: terrain areas, animation data and arm frames.
		[Fact]
		public void GameDeclarationStatementsRunInTheirDeclaration()
		{
			var session = NewGame.Start(fixture);
			fixture.Invoke(() =>
			{
				Run(ScriptType.Room, "Hall", "declare-terrain-area Rug terrain Carpet polygon 10,110;60,110;60,150 #speed-factor:0.5");
				Assert.Equal(0.5f, session.GetEntity<Location>("Hall").TerrainAreas.Find(50, 120).MoveSpeedFactor);

				var hermann = session.GetEntity<Character>("Hermann");
				Assert.Null(hermann.Animations.GetAnimation("Heil"));
				Run(ScriptType.Thing, "Hermann", "load-animation-data #file:Akiro\ndeclare-arm-frame Hold #grip:4,2");
				Assert.NotNull(hermann.Animations.GetAnimation("Heil"));
			});
		}

		// Placing, putting, re-parenting and emptying inventories.
		[Fact]
		public void PlacementStatementsMoveThingsBetweenInventories()
		{
			fixture.Invoke(() =>
			{
				using var session = ScriptTestSession.Boot(@"
[Room Hall IndoorLocation]
[Thing Box Thing25D]
[Thing Chest Thing25D]
[Thing Lamp Thing25D]
[Thing Cup Thing25D]
[Routine Place]
place Lamp into Hall at 10,20 #flip
put Chest into Hall
put Box into Hall #index:0
put Cup into Box
set-parent Lamp to Box
move-inventory Box to Chest
unparent Cup
");
				var hall = session.GetEntity<Room>("Hall");
				var lamp = session.GetEntity<Thing>("Lamp");
				var chest = session.GetEntity<Thing>("Chest");
				session.ScriptMachine.DoScript(session.ScriptLibrary.GetRoutine("Place"));
				Assert.Equal(new Vector2(10, 20), lamp.Position);
				Assert.True(lamp.IsFacingLeft);
				Assert.Empty(session.GetEntity<Thing>("Box").Inventory);
				Assert.Equal(new Thing[] { session.GetEntity<Thing>("Box"), chest }, hall.Inventory);
				Assert.Equal(new[] { lamp }, chest.Inventory);
				Assert.Null(session.GetEntity<Thing>("Cup").Parent);
			});
		}

		// With the game's own statements: Akiro picks a thing up; the avatar drops it where it stands.
		[Fact]
		public void PickupAndDropMoveThingsThroughTheAvatar()
		{
			var session = NewGame.Start(fixture);
			fixture.Invoke(() =>
			{
				var coin = session.Coin;
				Run(ScriptType.Routine, "Test", "pickup Coin \"A coin.\" #silent #amount:2");
				Assert.Same(session.Akiro, coin.Parent);
				Assert.Equal(2, coin.Amount);

				session.Avatar.FaceRight();
				var lost = session.GetEntity<Thing>("LostCoin");
				Run(ScriptType.Routine, "Test", "drop LostCoin #offset:10,0");
				Assert.Same(session.Location, lost.Parent);
				Assert.Equal(session.Avatar.Position + new Vector2(10, 0), lost.Position);
			});
		}

		// Moving, approaching, patrols, waypoints, acting, tweens and flips; awaited ones hold the script.
		// (The partner follows the avatar in group mode, so Hermann is the one moved.)
		[Fact]
		public void MovementAndActingStatementsRun()
		{
			var session = NewGame.Start(fixture);
			var hermann = session.GetEntity<Character>("Hermann");
			Script script = null;
			fixture.Invoke(() =>
			{
				session.Room.AddRoute(new Route("Tour", new[] { new Vector2(100, 150), new Vector2(200, 150) }));
				hermann.Position = new Vector2(101, 150);
				var faced = session.Professor.IsFacingLeft;
				script = Run(ScriptType.Routine, "Test", @"
begin-acting Akiro Burp #looped
flip Professor
move-to-next-waypoint Hermann Tour #immediate
position-tween Hermann style Linear to 0,-10 duration 100 #relative await
end-acting Akiro
random-frame Akiro
move Hermann to 260,165 await
approach Akiro to Hermann #immediate await
await-acting Hermann Talk #duration:300
walk-around Hermann waypoints 200,140;240,140 interval 100|200");
				Assert.True(session.Akiro.IsActing);
				Assert.Equal("Burp", session.Akiro.CurrentAnimation.Name);
				Assert.NotEqual(faced, session.Professor.IsFacingLeft);
				Assert.Equal(new Vector2(200, 150), hermann.Position);
			});
			Assert.True(fixture.StepUntil(() => hermann.IsActing, 600));
			fixture.Invoke(() =>
			{
				Assert.False(session.Akiro.IsActing);
				Assert.True(Vector2.Distance(new Vector2(260, 165), hermann.Position) <= 2, hermann.Position.ToString());
				Assert.True(session.Akiro.DistanceTo(hermann) < 40, session.Akiro.Position + " " + hermann.Position);
				Assert.False(script.IsCompleted);
			});
			Assert.True(fixture.StepUntil(() => script.IsCompleted, 100));
			fixture.Invoke(() =>
			{
				Assert.False(hermann.IsActing);
				Assert.IsType<NineWitches.AI.Controllers.WalkAroundController>(hermann.Controller);
			});
		}

		// Save-game saves at the next update, synchronize-achievements hands the achievements to the
		// platform, restart-session loads the save into a new session and exit-session leaves for the title.
		[Fact]
		public void SessionControlStatementsRun()
		{
			var session = NewGame.Start(fixture);
			fixture.Invoke(() =>
			{
				// The screenshot is written from the save task, whose GL calls wait for MonoGame's UI-thread
				// queue, which only Game.Run serves; the fixture steps frames with RunOneFrame.
				session.SaveScreenshot = false;
				Run(ScriptType.Routine, "Test", "save-game\nsynchronize-achievements");
			});
			Assert.True(fixture.StepUntil(() => session.SaveFileName != null && !session.IsAutoSavePending, 200));
			Assert.True(fixture.Invoke(() => PlatformBridge.AchievementsBridge.PendingSynchronization));

			fixture.Invoke(() =>
			{
				session.Coin.Amount = 5;
				Run(ScriptType.Routine, "Test", "restart-session");
				Assert.NotSame(session, NWGame.Session);
				Assert.Equal(session.SaveFileName, NWGame.Session.SaveFileName);
				Assert.NotEqual(5, NWGame.Session.Coin.Amount);

				Run(ScriptType.Routine, "Test", "exit-session #code:1");
				Assert.Null(NWGame.Session);
				Assert.IsType<PressToStartScene>(TinyEngine.TinyGame.Instance.CurrentScene);
			});
		}

		// The compiler names what a statement refers to but is not declared, and a statement out of its coding context.
		[Theory]
		[InlineData("set-state Nobody to Lit", "There is no 'Thing' named 'Nobody'. Possible causes:\nThe entity is not defined or mispelled or the declaration script has not been added as a source file.")]
		[InlineData("set-state Lamp to Dark", "The state 'Dark' is not declared.")]
		[InlineData("set-tag Nope to true", "The tag 'Nope' is not declared.")]
		[InlineData("set-achievement Nope to true", "The achievement 'Nope' is not declared.")]
		[InlineData("declare-walk-area Floor polygon 0,0;10,0;10,10", "Coding context out of scope. The valid context for 'declare-walk-area' is 'RoomDeclaration'")]
		public void CompilerRejectsUndeclaredNamesAndContexts(string line, string error)
		{
			var message = fixture.Invoke(() => ScriptTestSession.BootError("[Thing Lamp Thing25D]\ndeclare-state Lit\n[Routine Bad]\n" + line + "\n"));
			Assert.EndsWith("\nScript: Routine:Bad\nSource Line: " + line + "\nError: " + error, message);
		}
	}
}
