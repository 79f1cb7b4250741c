using System;
using System.Collections.Generic;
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
	/// In-game screens played with keys from a new game of the shipped session data: the journal, speech bubbles,
	/// option menus, the telephone, the reliquary, close-ups and HUD notices.
	/// </summary>
	[Collection("Game")]
	public class InGameUITests
	{
		private readonly GameFixture fixture;

		public InGameUITests(GameFixture fixture) => this.fixture = fixture;

		private void Press(Keys key, int after = 20) => fixture.Press(key, 3, after);

		private Scene Current => fixture.Invoke(() => TinyGame.Instance.CurrentScene);

		private T Await<T>(int frames = 300) where T : Scene
		{
			Assert.True(fixture.StepUntil(() => TinyGame.Instance.CurrentScene is T, frames), typeof(T).Name + " expected, " + Current + " shown");
			return (T)Current;
		}

		/// <summary>A new game, settled after the opening's fade, with the avatar before the target.</summary>
		private NWSession Before(string target, float x, float y)
		{
			var session = NewGame.Start(fixture);
			fixture.Step(60);
			fixture.Invoke(() => session.Avatar.Position = new Vector2(x, y));
			Assert.True(fixture.StepUntil(() => session.Akiro.InteractiveTarget?.Name == target, 60));
			return session;
		}

		/// <summary>Opens the cabinet's option menu and chooses the option at the index with Down and Enter.</summary>
		private void ChooseCabinetOption(int index)
		{
			Press(Keys.Down);
			var menu = Await<UIOptionMenu>();
			Assert.True(fixture.StepUntil(() => menu.CanHandleInput, 120));
			for (int i = 0; i < index; i++)
				Press(Keys.Down, 5);
			Assert.Equal(index, fixture.Invoke(() => menu.SelectedIndex));
			Press(Keys.Enter);
		}

		// Tab opens the journal the Professor keeps (its LookAt outcome awaits the close-up) with the goal
		// of the opening; Q closes it and the routine ends.
		[Fact]
		public void TabOpensTheJournalWithTheGoals()
		{
			var session = NewGame.Start(fixture);
			fixture.Step(60);
			Assert.True(fixture.Invoke(() => session.HasGoals));
			Press(Keys.Tab);
			var journal = Await<UIJournal>(30);
			Assert.False(fixture.Invoke(() => journal.HasNextPage || journal.HasPreviousPage));
			Press(Keys.Q, 60);
			Assert.NotSame(journal, Current);
			Assert.False(fixture.Invoke(() => session.IsAwaiting));
		}

		// Talking to Hermann shows his greeting in a bubble, then the option menu; Enter on "Who are
		// you?" runs the block routine, whose bubble types its text: Enter first finishes the typing, the next closes
		// it; the #quit option closes the menu and ends the outcome.
		[Fact]
		public void TalkingShowsTypedBubblesAndTheOptionMenuRunsTheChosenOption()
		{
			var session = Before("Hermann", 205, 145);
			Press(Keys.Down, 2);
			var bubble = Await<UISpeechBubble>();
			Assert.Equal("Guten Tag.", fixture.Invoke(() => bubble.Text));
			Assert.True(fixture.StepUntil(() => GameFixture.BubbleState(bubble) == SpeechBubbleState.Idle, 120));
			Press(Keys.Enter);

			var menu = Await<UIOptionMenu>();
			Assert.True(fixture.StepUntil(() => menu.CanHandleInput, 120));
			Assert.Equal(0, fixture.Invoke(() => menu.SelectedIndex));
			Press(Keys.Enter, 2);
			bubble = Await<UISpeechBubble>();
			Assert.Equal("Hermann. I keep the hall.", fixture.Invoke(() => bubble.Text));
			Assert.Equal(SpeechBubbleState.Typing, fixture.Invoke(() => GameFixture.BubbleState(bubble)));
			Press(Keys.Enter, 30);
			Assert.Same(bubble, Current);
			Assert.Equal(SpeechBubbleState.Idle, fixture.Invoke(() => GameFixture.BubbleState(bubble)));
			Press(Keys.Enter);
			Assert.True(fixture.StepUntil(() => menu.CanHandleInput, 120));
			Press(Keys.Down);
			Press(Keys.Enter, 60);
			Assert.IsType<NWSession>(Current);
			Assert.False(fixture.Invoke(() => session.IsAwaiting));
		}

		// The reliquary opens only with the white bead on slot 0 and the dark bead on slot 1 (clockwise
		// moves skip slot 1 and hop the other bead); Enter then takes the key into the avatar's inventory.
		[Fact]
		public void TheReliquaryOpensWithTheBeadsOnTheSecretSlotsAndGivesTheKey()
		{
			var session = Before("Cabinet", 100, 145);
			ChooseCabinetOption(0);
			Await<UIReliquary>();
			fixture.Step(30);
			// White 5 -> 0 clockwise (hopping the dark bead on 15), dark 15 -> 2 clockwise (slot 1 skipped), then back to 1.
			foreach (var key in new[] { Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Down, Keys.Down, Keys.Down })
				Press(key, 30);
			Assert.False(fixture.Invoke(() => session.Reliquary.IsOpen));
			Press(Keys.Up, 30);
			Assert.True(fixture.StepUntil(() => session.Reliquary.IsOpen, 200));
			fixture.Step(90);
			Press(Keys.Enter);
			Assert.True(fixture.StepUntil(() => session.ReliquaryKey.Parent == session.Akiro, 60));
			Assert.False(fixture.Invoke(() => session.Reliquary.HasKey));
		}

		/// <summary>The text a private TextSprite field of a scene shows.</summary>
		private static string SpriteText(object scene, string field) =>
			((TextSprite)scene.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scene)).Text;

		// The cabinet shows the passports close-up with both passport numbers (drawn from their range at
		// the start), then an image close-up from the UI atlas; Q closes each and returns to the option menu.
		[Fact]
		public void CloseUpsShowThePassportNumbersAndTheImage()
		{
			var session = Before("Cabinet", 100, 145);
			ChooseCabinetOption(1);
			var passports = Await<UIPassports>();
			var (professor, akiro) = fixture.Invoke(() => (session.Passports.ProfessorNumber, session.Passports.AkiroNumber));
			Assert.InRange(professor, 100000, 999999);
			Assert.InRange(akiro, 100000, 999999);
			Assert.Equal(professor.ToString(), fixture.Invoke(() => SpriteText(passports, "leftNumber")));
			Assert.Equal(akiro.ToString(), fixture.Invoke(() => SpriteText(passports, "rightNumber")));
			Press(Keys.Q);
			var menu = Await<UIOptionMenu>();
			Assert.True(fixture.StepUntil(() => menu.CanHandleInput, 120));
			Press(Keys.Down, 5);
			Press(Keys.Down, 5);
			Press(Keys.Enter);
			var closeUp = Await<UICloseupImageScene>();
			Assert.Equal("AkiroLookingDown", fixture.Invoke(() => closeUp.Image.Name));
			Press(Keys.Q);
			Await<UIOptionMenu>();
		}

		// The cabinet's note shows a tutorial popup, closed with Q; then a top message, the journal's
		// control hint at the bottom (a top hint would hide the message), and (the goal being complete) the "notebook updated" notice once the outcome ends.
		[Fact]
		public void ANoteShowsATutorialPopupAMessageAHintAndTheNotebookNotice()
		{
			var session = Before("Cabinet", 100, 145);
			ChooseCabinetOption(3);
			var popup = Await<UITutorialPopup>();
			Assert.Equal(TutorialStep.JournalShortcut, fixture.Invoke(() => popup.Step));
			// A press before the popup has faded in and cooled down (2 s) does not close it.
			Press(Keys.Q, 2);
			Assert.Same(popup, Current);
			Assert.True(fixture.StepUntil(() => popup.CanHandleInput, 300));
			Press(Keys.Q);
			var menu = Await<UIOptionMenu>();
			Assert.Equal("A note: look in the journal.", fixture.Invoke(() => SpriteText(session.HUD.Message, "textSprite")));
			Assert.True(fixture.Invoke(() => session.HUD.ControlHelp.IsVisible));
			Assert.True(fixture.Invoke(() => session.GetGoal(GoalId.FindWitch).IsCompleted));
			// "Leave it." quits the menu; the notice waits for the outcome to end.
			Assert.True(fixture.StepUntil(() => menu.CanHandleInput, 120));
			for (int i = 0; i < 5 && fixture.Invoke(() => menu.SelectedIndex) != 4; i++)
				Press(Keys.Down, 5);
			Press(Keys.Enter, 5);
			Assert.True(fixture.StepUntil(() => !session.IsAwaiting && !session.PendingJournalUpdatedNotification, 300));
			Assert.Equal("Messages.NotebookUpdated", fixture.Invoke(() => SpriteText(session.HUD.Message, "textSprite")));
		}

		// In the Yard, using the coin (Up opens the inventory, Down uses it) on the telephone lifts the
		// receiver; Left turns the selector clockwise and Enter dials its digit; after three digits the dial closes
		// and the outcome, finding the number valid, makes Akiro say nobody answers.
		[Fact]
		public void DiallingThreeDigitsOnTheTelephoneGivesAValidNumber()
		{
			var session = NewGame.Start(fixture);
			fixture.Step(60);
			Assert.True(fixture.Hold(Keys.D, () => session.Location.Name == "Yard", 600));
			Assert.True(fixture.StepUntil(() => !session.IsAwaiting, 300));
			fixture.Invoke(() => { session.Akiro.Inventory.Add(session.Coin); session.Avatar.Position = new Vector2(86, 140); });
			Assert.True(fixture.StepUntil(() => session.Akiro.InteractiveTarget?.Name == "Telephone", 60));
			Press(Keys.Up);
			Await<UIInventory>();
			Press(Keys.Down);
			var dial = Await<UITelephone>();
			fixture.Step(30);
			foreach (var digit in new[] { 2, 3, 4 })
			{
				Press(Keys.Left, 5);
				Press(Keys.Enter, 90);
			}
			var phone = fixture.Invoke(() => dial.LinkedTelephone);
			Assert.Equal(234, fixture.Invoke(() => phone.DialedNumber));
			Assert.True(fixture.Invoke(() => phone.IsDialedNumberValid));
			var bubble = Await<UISpeechBubble>();
			Assert.Equal("Nobody answers.", fixture.Invoke(() => bubble.Text));
		}

		// The message box of every prompt: the localized message, not its key, is split into the
		// box's two lines; a one-line message stays whole and Message gives its localized text.
		[Fact]
		public void AMessageBoxSplitsItsLocalizedMessageIntoTwoLines()
		{
			fixture.Invoke(() =>
			{
				var values = (Dictionary<string, string>)TextRepository.LanguagePackage.GetValues();
				values["MessageBox.Test.Message"] = "First line\nSecond line\nThird line";
				try
				{
					var box = new MessageBoxScene("MessageBox.Test", null, null);
					Assert.Equal("First line", SpriteText(box, "message"));
					Assert.Equal("Second line", SpriteText(box, "message2"));

					box = new MessageBoxScene("MessageBox.ExitGame", null, null);
					Assert.Equal(TextRepository.GetValue("MessageBox.ExitGame.Message"), box.Message);
					Assert.Null(SpriteText(box, "message2"));
				}
				finally
				{
					values.Remove("MessageBox.Test.Message");
				}
			});
		}
	}
}
