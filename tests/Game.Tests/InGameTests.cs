using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NineWitches;
using NineWitches.UI;
using TinyEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// In-game jobs played with keys from a new game of the shipped data: moving, interacting, switching
	/// character, the inventory and travelling.
	/// </summary>
	[Collection("Game")]
	public class InGameTests
	{
		private readonly GameFixture fixture;

		public InGameTests(GameFixture fixture) => this.fixture = fixture;

		private void Press(Keys key) => fixture.Press(key, 3, 3);

		/// <summary>Holds a key down until the condition holds (or the steps run out).</summary>
		private bool Hold(Keys key, Func<bool> until, int steps = 300) => fixture.Hold(key, until, steps);

		/// <summary>Waits for the speech bubble an outcome opens and returns its text, closing it once typed.</summary>
		private string NextBubble()
		{
			string text = null;
			Assert.True(fixture.StepUntil(() => (text = (TinyGame.Instance.CurrentScene as UISpeechBubble)?.Text) != null, 300));
			Assert.True(fixture.StepUntilClosingBubbles(() => TinyGame.Instance.CurrentScene is not UISpeechBubble, 300));
			return text;
		}

		/// <summary>A new game, played on after the opening as a player would, half a second later.</summary>
		private NWSession Start()
		{
			var session = NewGame.Start(fixture);
			fixture.Step(30);
			return session;
		}

		private void PlaceAvatar(NWSession session, float x, float y) =>
			fixture.Invoke(() => session.Avatar.Position = new Vector2(x, y));

		// WASD walks the avatar, the partner follows the leader, and a trigger area starts its routine.
		[Fact]
		public void TheAvatarWalksThePartnerFollowsAndATriggerAreaFires()
		{
			var session = Start();
			var (akiro, professor) = fixture.Invoke(() => (session.Akiro.Position, session.Professor.Position));
			Assert.True(Hold(Keys.D, () => session.Akiro.PositionX > akiro.X + 60));
			Assert.True(fixture.StepUntil(() => Vector2.Distance(session.Professor.Position, professor) > 20, 300));

			// Walking on through the Hall's exit into the Yard and on to its gate (x 220-260), whose
			// routine Yard-Ambush begins a fight.
			Assert.True(Hold(Keys.D, () => session.IsCombatInProgress, 1500));

			// The Yard's sky runs its birds timer once a frame, by the frame's time.
			fixture.Invoke(() =>
			{
				var sky = session.Environment.Sky;
				var birdsTimer = (TinyTimer)typeof(NineWitches.Environment.Sky).GetField("birdsTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sky);
				var frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
				sky.Update(frame);
				var elapsed = birdsTimer.ElapsedTime;
				sky.Update(frame);
				Assert.Equal(elapsed + 16, birdsTimer.ElapsedTime);
			});
		}

		/// <summary>A new game walked through the Hall's exit to the telephone in the Yard.</summary>
		private NWSession ToTelephone()
		{
			var session = Start();
			Assert.True(Hold(Keys.D, () => session.Location.Name == "Yard", 600));
			Assert.True(fixture.StepUntil(() => !session.IsAwaiting, 300));
			PlaceAvatar(session, 86, 140);
			Assert.True(fixture.StepUntil(() => session.Akiro.InteractiveTarget?.Name == "Telephone", 60));
			return session;
		}

		private static bool Awaits(NWSession session, SylaTo.Scripting.Script script) => script != null && session.IsAwaitingScript(script);

		// A / Down on a target runs its outcome, X / Left its look-at outcome; a target with none runs
		// the unhandled routines.
		[Fact]
		public void InteractAndLookAtRunTheTargetsOutcomesOrTheUnhandledRoutines()
		{
			var session = Start();
			PlaceAvatar(session, 215, 145);
			Assert.True(fixture.StepUntil(() => session.Akiro.InteractiveTarget?.Name == "Hermann", 60));
			// The target is framed in ordinary play, with its corner marks one unit outside its box.
			fixture.Step();
			var marks = (ImageSprite[])typeof(NineWitches.Effects.InteractionFrame).GetField("marks", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			Assert.Equal(fixture.Invoke(() => session.Akiro.InteractiveTarget.InteractionFrameBox.GetPoint(RectanglePoint.LeftTop, -1, -1)), fixture.Invoke(() => marks[0].Position));
			Press(Keys.Left);
			Assert.Equal("A man in a hat.", NextBubble());
			Assert.True(fixture.StepUntil(() => !session.IsAwaiting && session.Akiro.CanPerformInteraction, 120));
			Press(Keys.Down);
			Assert.Equal("Guten Tag.", NextBubble());
			Assert.True(fixture.StepUntil(() => session.EvaluateTags(new[] { "MetHermann" }), 60));

			// The bench has no outcomes.
			session = Start();
			PlaceAvatar(session, 50, 135);
			Assert.True(fixture.StepUntil(() => session.Akiro.InteractiveTarget?.Name == "Bench", 60));
			Press(Keys.Down);
			Assert.Equal("Nothing happens.", NextBubble());
			Assert.True(fixture.StepUntil(() => !session.IsAwaiting, 120));
			PlaceAvatar(session, 50, 135);
			Assert.True(fixture.StepUntil(() => session.Akiro.CanPerformInteraction, 120));
			Press(Keys.Left);
			Assert.Equal("Nothing special.", NextBubble());
		}

		// The outcome for the target's current state comes before its stateless one.
		[Theory]
		[InlineData("OutOfOrder", "Outcome:Telephone OutOfOrder")]
		[InlineData("", "Outcome:Telephone")]
		public void AnOutcomeForTheTargetsStateComesFirst(string state, string expected)
		{
			var session = ToTelephone();
			fixture.Invoke(() =>
			{
				session.GetEntity<NineWitches.Props.Telephone>("Telephone").State = state;
				Assert.True(session.Akiro.PerformInteraction());
				Assert.True(Awaits(session, session.ScriptLibrary.GetScript(expected)));
			});
		}

		// Ctrl switches the avatar to the other team member and back.
		[Fact]
		public void CtrlSwitchesTheAvatar()
		{
			var session = Start();
			Press(Keys.LeftControl);
			Assert.Same(session.Professor, fixture.Invoke(() => session.Avatar));
			// Input pauses for 100 ms after a switch.
			Assert.True(fixture.StepUntil(() => session.Professor.IsIdle && session.Akiro.CanBeSelected && !InputEngine.IsSuspended, 300));
			Press(Keys.LeftControl);
			Assert.Same(session.Akiro, fixture.Invoke(() => session.Avatar));
		}

		// Y / Up opens Akiro's inventory (an empty one runs Akiro-EmptyInventory); inside, Up examines
		// the object and Down uses it with the target: the target's outcome with that object, else with any
		// object, else the unhandled compound routine.
		[Fact]
		public void TheInventoryExaminesAndUsesObjectsWithTheTarget()
		{
			var session = Start();
			Press(Keys.Up);
			Assert.Equal("My pockets are empty.", NextBubble());
			Assert.True(fixture.StepUntil(() => !session.IsAwaiting, 60));

			fixture.Invoke(() => session.Akiro.Inventory.Add(session.Coin));
			fixture.Step(30);
			Press(Keys.Up);
			Assert.IsType<UIInventory>(fixture.Invoke(() => TinyGame.Instance.CurrentScene));
			Press(Keys.Up);
			Assert.Equal("An old coin.", NextBubble());

			foreach (var (target, expected) in new[] { ("Telephone", "Outcome:Telephone with Coin"), ("Hermann", "Routine:Unhandled-Compound-Outcome") })
			{
				session = target == "Telephone" ? ToTelephone() : Start();
				if (target == "Hermann")
				{
					PlaceAvatar(session, 215, 145);
				}
				Assert.True(fixture.StepUntil(() => session.Akiro.InteractiveTarget?.Name == target, 60));
				fixture.Invoke(() => session.Akiro.Inventory.Add(session.Coin));
				Press(Keys.Up);
				Press(Keys.Down);
				Assert.True(fixture.Invoke(() => Awaits(session, session.ScriptLibrary.GetScript(expected))), target);
			}
		}

		// Walking into an exit, opening a door and choosing a site on the map move the team.
		[Fact]
		public void ExitsDoorsAndTheMapLeadToOtherLocations()
		{
			var session = Start();
			Assert.True(Hold(Keys.D, () => session.Location.Name == "Yard", 600));
			Assert.True(fixture.StepUntil(() => session.Professor.Location == session.Location, 60));

			session = Start();
			PlaceAvatar(session, 272, 130);
			Assert.True(fixture.StepUntil(() => session.Akiro.InteractiveTarget?.Name == "Hall-Door", 60));
			Press(Keys.Down);
			Assert.True(fixture.StepUntil(() => session.Location.IsMap && !session.IsAwaiting, 300));
			Assert.True(fixture.Invoke(() => session.Akiro.IsMiniatureActive));

			PlaceAvatar(session, 215, 150);
			Assert.True(fixture.StepUntil(() => session.Akiro.InteractiveTarget?.Name == "YardSite", 60));
			Press(Keys.Down);
			Assert.True(fixture.StepUntil(() => session.Location.Name == "Yard", 300));
		}
	}
}