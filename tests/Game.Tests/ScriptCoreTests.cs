/*
 * Checks how the script compiler handles clause counts, flags, coding contexts and flag values
 * that name constants, and that property sets change the booted entities. RoutineError boots a
 * session whose text declares constant %Two, a Lamp thing and routine R holding the tested line.
 * It asserts that the message names Routine:R and that line, and returns only the part after
 * "\nError: ". Tests that touch game objects run them through fixture.Invoke.
 */
using SylaTo;
using SylaTo.Scripting;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class ScriptCoreTests
	{
		private readonly GameFixture fixture;

		public ScriptCoreTests(GameFixture fixture)
		{
			this.fixture = fixture;
		}

		private string RoutineError(string line)
		{
			var message = fixture.Invoke(() => ScriptTestSession.BootError("[Session]\nconstant %Two 2\n[Thing Lamp Thing25D]\n[Routine R]\n" + line + "\n"));
			Assert.Contains("\nScript: Routine:R\nSource Line: " + line + "\nError: ", message);
			// The marker "\nError: " is 8 characters long, so adding 8 to its index starts the
			// substring at the message itself.
			return message.Substring(message.IndexOf("\nError: ") + 8);
		}

		[Theory]
		[InlineData("=> Lamp.Speed = 1 2", "You must specify 3 clause(s).")]
		[InlineData("=> Lamp.Speed = 1 #fast", "'#fast' is not a valid flag.")]
		public void StatementRejectsWrongClausesAndFlags(string line, string error)
		{
			Assert.Equal(error, RoutineError(line));
		}

		[Fact]
		public void PropertySetRunsInItsCodingContextOnly()
		{
			fixture.Invoke(() =>
			{
				using var session = ScriptTestSession.Boot("[Thing Lamp Thing25D]\n=> ParallaxMode = Disabled\n=> Lamp.Speed += 1.5\n");
				var lamp = session.GetEntity<Thing>("Lamp");
				Assert.Equal(ParallaxMode.Disabled, lamp.ParallaxMode);
				// The += adds to the speed Lamp already had, so 51.5 means it started at 50.
				Assert.Equal(51.5f, lamp.Speed);
			});

			Assert.Contains("The valid context for 'ParallaxMode' is 'ThingDeclaration'", RoutineError("=> Lamp.ParallaxMode = Auto"));
		}

		[Theory]
		[InlineData("#bounces:%Two", null)]
		[InlineData("#bounces", "The flag '#bounces' must specify a value of type 'Int32'.")]
		[InlineData("#bounces:%Three", "'%Three' cannot be parsed as 'Int32' value.")]
		public void FlagValuesReadConstants(string flag, string error)
		{
			var line = "position-tween Lamp style Linear to 10,0 duration %Two " + flag;
			// A null error marks the one case that should compile and run.
			if (error != null)
			{
				Assert.Equal(error, RoutineError(line));
				return;
			}

			fixture.Invoke(() =>
			{
				using var session = ScriptTestSession.Boot("[Session]\nconstant %Two 2\n[Thing Lamp Thing25D]\n[Routine R]\n" + line + "\n");
				var statement = session.ScriptLibrary.GetRoutine("R").Statements[0];
				Assert.Equal(2, Parser.ParseInt32Flag(statement, Statement.BouncesFlag));
				Assert.Equal("2", statement.Args.Clauses[6]);
			});
		}
	}
}
