/*
 * Runs the game's UI, screen, sound, effect, combat, astral and goal statements against a new
 * game's session and checks what each one leaves behind. Run starts a new game and then, on the
 * game thread, compiles the lines into a routine named Test and starts it. Later steps compile
 * further short routines against the same session to undo or extend what the first one did. The
 * tests alternate fixture.Invoke, which checks state on the game thread, with fixture.StepUntil,
 * which advances frames until an awaited statement has let the routine go on.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using NineWitches;
using NineWitches.UI;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each group of statements runs from a routine compiled by the real ScriptLibrary against a
	/// new game's session and executed by its ScriptMachine.
	/// </summary>
	[Collection("Game")]
	public class StatementUITests
	{
		private readonly GameFixture fixture;

		public StatementUITests(GameFixture fixture) => this.fixture = fixture;

		/// <summary>Compiles "[Routine Test]" with the lines against the session (the library reads a rooted file).</summary>
		private static Script Compile(NWSession session, params string[] lines)
		{
			// A GUID in the name gives each compile a file of its own, so two compiles never share
			// one.
			var file = Path.Combine(Path.GetTempPath(), "r9b-" + Guid.NewGuid().ToString("N") + ".tsl");
			File.WriteAllText(file, "[Routine Test]\n" + string.Join("\n", lines) + "\n");
			try
			{
				var library = new ScriptLibrary(session, file);
				// The library reads the file during Compile, so the file must exist until Compile
				// returns; the finally block removes it even when compiling throws.
				library.Compile();
				return library.GetRoutine("Test");
			}
			finally
			{
				File.Delete(file);
			}
		}

		/// <summary>Starts a new game, then compiles and starts the routine on the game thread.</summary>
		private (NWSession Session, Script Script) Run(params string[] lines)
		{
			var session = NewGame.Start(fixture);
			// Compiling and starting happen in one Invoke, so the routine has already begun before
			// any frame is stepped.
			var script = fixture.Invoke(() =>
			{
				var s = Compile(session, lines);
				session.ScriptMachine.DoScript(s);
				return s;
			});
			return (session, script);
		}

		// Speech bubbles, option blocks and menus, messages, subtitles, overlay texts and control help.
		[Fact]
		public void DialogueAndTextStatementsShowTheirText()
		{
			var (session, script) = Run(
				"push-option-block Talk routine Hermann-Talk",
				"add-option 1 \"Who are you?\"",
				"add-option 2 \"Where?\" #once",
				"add-option 3 \"Bye.\" #quit",
				"remove-option 2",
				"shuffle-option-block",
				"set-control-help Interact #duration:5000",
				"show-message \"Hello\" #duration:5000",
				"show-subtitle \"Sub\"",
				"show-overlay-text Title at 10,10 text \"Chapter\" duration 100",
				"show-noise-message \"Bang\"",
				"say Akiro \"Hi there.\"",
				"await-option-menu \"Ask\"");
			fixture.Invoke(() =>
			{
				var hud = session.HUD;
				// Option 2 was removed, which leaves 1 and 3; they are sorted before the
				// comparison because shuffle-option-block may reorder them.
				Assert.Equal(new[] { 1, 3 }, hud.OptionMenu.CurrentBlock.Select(o => o.Id).OrderBy(i => i));
				Assert.True(hud.Message.IsVisible);
				Assert.True(hud.Subtitle.IsVisible);
				// One overlay text, the one named Title, is live.
				Assert.Equal(1, session.OverlayTexts.Count);
				Assert.True(hud.NoiseMessage.IsVisible);
				Assert.True(hud.ControlHelp.IsVisible);
				var bubble = Assert.IsType<UISpeechBubble>(TinyGame.Instance.CurrentScene);
				Assert.Equal("Hi there.", bubble.Text);
				Assert.Same(session.Akiro, bubble.Emitter);
				// The say bubble holds the routine, so await-option-menu has not run yet.
				Assert.True(session.ScriptMachine.IsExecuting(script));
				// Popping the bubble lets the routine go on to await-option-menu.
				bubble.PopScene();
			});
			// The menu opens once the bubble closes and holds the routine until an option is chosen.
			Assert.True(fixture.StepUntil(() => session.HUD.OptionMenu.IsPushed));
			fixture.Invoke(() =>
			{
				Assert.Equal("Ask", session.HUD.OptionMenu.Title);
				Assert.True(session.ScriptMachine.IsExecuting(script));
				// The late routine is only compiled here; it runs after the menu has closed, so
				// its hide and clear lines act on the texts shown by the first routine.
				var late = Compile(session,
					"hide-message #immediate",
					"show-message \"Tip\"",
					"hide-tip #immediate",
					"hide-overlay-text Title duration 0",
					"clear-overlay-texts",
					"hide-noise-message",
					"set-control-help None");
				// Popping the last block closes the menu.
				session.ScriptMachine.DoScript(Compile(session, "pop-option-block"));
				Assert.Null(session.HUD.OptionMenu.CurrentBlock);
				Assert.False(session.HUD.OptionMenu.IsPushed);
				// The first routine is stopped here instead of being left to go on.
				session.ScriptMachine.StopScript(script);
				// None of the late lines is awaited, so the whole routine has run by the time
				// DoScript returns and the asserts can follow at once.
				session.ScriptMachine.DoScript(late);
				Assert.False(session.HUD.Message.IsVisible);
				Assert.Equal(0, session.OverlayTexts.Count);
				Assert.False(session.HUD.NoiseMessage.IsVisible);
				Assert.False(session.HUD.ControlHelp.IsVisible);
			});
		}

		// Close-ups, image close-ups, empty scenes and the telephone hold the routine while they are shown;
		// show-inventory pushes the inventory and pop-scene takes it off.
		[Fact]
		public void ScreenStatementsHoldTheRoutineWhileShown()
		{
			var (session, script) = Run(
				"await-closeup Journal",
				"await-close-up-image AkiroLookingDown",
				"show-empty-scene Interact #background-shade",
				"show-telephone Telephone #view-mode",
				"show-inventory");
			// The types follow the order of the awaited statements: the Journal close-up, the
			// close-up image, the empty scene and the telephone. Popping each scene lets the
			// routine move on to the next one.
			foreach (var type in new[] { typeof(UIJournal), typeof(UICloseupImageScene), typeof(HUDScene), typeof(UITelephone) })
			{
				// The type name becomes the failure message, so a timeout shows which scene never
				// appeared.
				Assert.True(fixture.StepUntil(() => TinyGame.Instance.CurrentScene?.GetType() == type), type.Name);
				fixture.Invoke(() =>
				{
					Assert.True(session.ScriptMachine.IsExecuting(script));
					TinyGame.Instance.CurrentScene.PopScene();
				});
			}

			// After the telephone is popped, show-inventory pushes the inventory and the routine
			// ends, while the inventory stays on as the current scene.
			Assert.True(fixture.StepUntil(() => script.IsCompleted));
			fixture.Invoke(() =>
			{
				Assert.Same(session.HUD.Inventory, TinyGame.Instance.CurrentScene);
				session.ScriptMachine.DoScript(Compile(session, "pop-scene"));
				Assert.False(session.HUD.Inventory.IsPushed);
			});
		}

		// Cues declared and played from a routine, paused and resumed with the other sounds, stopped; songs
		// played, paused, faded and stopped; master volumes faded and reset.
		[Fact]
		public void SoundStatementsDriveCuesSongsAndVolumes()
		{
			var (session, script) = Run(
				"soundcue ChurchBell #looped #limit:2",
				"play-sound ChurchBell",
				"play-ambient-sound ChurchBell #looped",
				"fade-in-soundcue ChurchBell #duration:100",
				"pause-sounds",
				"play-song Goosebumps #looped #background",
				"pause-music");
			fixture.Invoke(() =>
			{
				// No line is awaited, so the routine has already finished inside the DoScript call
				// that Run made.
				Assert.False(session.ScriptMachine.IsExecuting(script));
				// The cue declared by the soundcue line is looked up in the room's content
				// library.
				var bell = session.Room.ContentLibrary.GetSoundCue("ChurchBell");
				Assert.True(bell.IsLooped);
				// pause-sounds paused the bell that play-sound had started.
				Assert.True(bell.IsPaused);
				Assert.Equal("Goosebumps", session.BackgroundSongName);
				Assert.Equal(MediaState.Paused, SoundEngine.MusicState);

				session.ScriptMachine.DoScript(Compile(session,
					"resume-sounds",
					"resume-music",
					"stop-looping-song",
					"set-background-song TheResidence"));
				Assert.True(bell.IsPlaying);
				// stop-looping-song leaves Goosebumps playing and only turns off repeat, and
				// set-background-song changes the stored name without switching the song.
				Assert.Equal("Goosebumps", SoundEngine.CurrentSong.Name);
				Assert.Equal(MediaState.Playing, SoundEngine.MusicState);
				Assert.False(MediaPlayer.IsRepeating);
				Assert.Equal("TheResidence", session.BackgroundSongName);
				session.ScriptMachine.DoScript(Compile(session, "stop-sound ChurchBell"));
				Assert.False(bell.IsPlaying);
			});

			// Awaited fades hold the routine until they end.
			var fades = fixture.Invoke(() =>
			{
				// The first reset makes the fade start from full volume. The second reset and
				// stop-song run only after both awaited fades have ended.
				var s = Compile(session,
					"reset-master-volumes",
					"fade-master-volume Sound Out 1000 #final-volume:0.5 await",
					"fade-music Out 100 await",
					"reset-master-volumes",
					"stop-song");
				session.ScriptMachine.DoScript(s);
				Assert.True(session.ScriptMachine.IsExecuting(s));
				return s;
			});
			// A sound volume below 1 shows that the fade has begun, while the routine is still
			// held by it.
			Assert.True(fixture.StepUntil(() => SoundEngine.SoundMasterVolume < 1f, 20));
			fixture.Invoke(() => Assert.True(session.ScriptMachine.IsExecuting(fades)));
			Assert.True(fixture.StepUntil(() => fades.IsCompleted, 200));
			fixture.Invoke(() =>
			{
				// The second reset-master-volumes puts both volumes back to 1 after the fades.
				Assert.Equal(1f, SoundEngine.SoundMasterVolume);
				Assert.Equal(1f, SoundEngine.MusicMasterVolume);
				Assert.Equal(MediaState.Stopped, MediaPlayer.State);
			});
		}

		// Screen fades, brightness, colour reduction, the pillarbox, the flashback effect, explosions, blood
		// and vibration.
		[Fact]
		public void ScreenEffectStatementsChangeTheScreen()
		{
			var (session, script) = Run(
				"set-brightness 0.5",
				"set-color-reduction 0.1,0.2,0.3,0.4",
				"show-pillarbox",
				"show-explosion Akiro kind Fire magnitude Small",
				"bleed Akiro particles 4 stain-radius 3 stain-count 2",
				"vibrate Akiro duration 100 intensity 0.5",
				"gamepad-vibrate 100 #left:0.5",
				"gamepad-stop-vibration",
				"reset-camera",
				"fade Out #duration:100 await",
				"change-brightness -0.5 style Linear duration 100",
				"flashback-effect-in 400 await");
			fixture.Invoke(() =>
			{
				var effects = session.Environment.ScreenEffects;
				Assert.Equal(0.5f, effects.Brightness);
				// The four values of set-color-reduction land in R, G, B and A, in that order.
				Assert.Equal(new[] { 0.1f, 0.2f, 0.3f, 0.4f }, new[] { effects.ColorReduction.R, effects.ColorReduction.G, effects.ColorReduction.B, effects.ColorReduction.A });
				Assert.True(session.HUD.Pillarbox.IsVisible);
				Assert.Equal(1, session.Explosions.Count);
				// The bleed line adds one splash, and its stain-count 2 gives two stains.
				Assert.Equal(1, session.BloodSplashes.Count);
				Assert.Equal(2, session.BloodStains.Count);
				// The fade holds the routine.
				Assert.True(session.IsScreenTransitionRunning);
				Assert.True(session.ScriptMachine.IsExecuting(script));
			});
			// flashback-effect-in runs only once the awaited fade has ended, so a running
			// flashback means the screen transition is over.
			Assert.True(fixture.StepUntil(() => session.Environment.FlashbackEffect.IsRunning, 100));
			fixture.Invoke(() =>
			{
				Assert.False(session.IsScreenTransitionRunning);
				Assert.True(session.ScriptMachine.IsExecuting(script));
			});
			Assert.True(fixture.StepUntil(() => script.IsCompleted, 200));
			// change-brightness is not awaited, but it has reached -0.5 by the time the routine
			// completes; the comparison uses 2 decimal places.
			fixture.Invoke(() => Assert.Equal(-0.5f, session.Environment.ScreenEffects.Brightness, 2));
			// The effects are run in reverse so the test leaves no flashback or fade behind.
			fixture.Invoke(() => session.ScriptMachine.DoScript(Compile(session, "flashback-effect-out 100 await", "fade In #duration:100 await")));
			Assert.True(fixture.StepUntil(() => !session.Environment.FlashbackEffect.IsRunning && !session.IsScreenTransitionRunning, 200));
		}

		// Enemies join and leave combat, combat begins and ends, fallen enemies revive, firearms recharge;
		// the professor's soul leaves and returns to his body; suggestion begins and ends.
		[Fact]
		public void CombatAndAstralStatementsChangeTheSessionState()
		{
			var (session, script) = Run(
				"place Soldier into Hall at 290,150",
				"add-enemies Soldier",
				"begin-combat",
				"recharge-firearms Akiro");
			fixture.Invoke(() =>
			{
				var soldier = session.GetEntity<NineWitches.Character>("Soldier");
				Assert.True(session.IsCombatInProgress);
				Assert.Contains(soldier, session.GetEnemies());
				// The soldier is killed directly, so revive has a dead enemy to bring back.
				soldier.Die(new NineWitches.DamageStats(session.Akiro, false));
				session.ScriptMachine.DoScript(Compile(session, "revive Soldier", "remove-enemy Soldier", "end-combat"));
				Assert.False(soldier.IsDead);
				Assert.Empty(session.GetEnemies());
				Assert.False(session.IsCombatInProgress);

				var hermann = session.GetEntity<NineWitches.Character>("Hermann");
				// A character that is not suggestible is not taken by begin-suggestion, and
				// SuggestedCharacter stays null.
				hermann.IsSuggestible = false;
				session.ScriptMachine.DoScript(Compile(session, "begin-suggestion Akiro Hermann"));
				Assert.Null(session.SuggestedCharacter);
				hermann.IsSuggestible = true;
				session.ScriptMachine.DoScript(Compile(session, "begin-suggestion Akiro Hermann"));
				Assert.Equal("Hermann", session.SuggestedCharacter?.Name);
				session.ScriptMachine.DoScript(Compile(session, "end-suggestion"));
				Assert.Null(session.SuggestedCharacter);
			});

			var astral = fixture.Invoke(() =>
			{
				var s = Compile(session, "begin-astral-projection await", "show-astral-plane");
				session.ScriptMachine.DoScript(s);
				// The soul becomes the avatar and the professor goes into trance at once, before
				// any frame is stepped, while the await holds the rest of the routine.
				Assert.Same(session.Soul, session.Avatar);
				Assert.True(session.Professor.IsInTrance);
				return s;
			});
			Assert.True(fixture.StepUntil(() => astral.IsCompleted && session.AstralPlane.IsVisible, 300));
			var back = fixture.Invoke(() =>
			{
				// awake-professor starts the waking, and await-professor-awake holds the routine
				// until it ends, after which the trance is over.
				var s = Compile(session, "end-astral-projection await", "hide-astral-plane", "awake-professor", "await-professor-awake");
				session.ScriptMachine.DoScript(s);
				Assert.Same(session.Professor, session.Avatar);
				return s;
			});
			Assert.True(fixture.StepUntil(() => back.IsCompleted && !session.AstralPlane.IsVisible, 300));
			fixture.Invoke(() => Assert.False(session.Professor.IsInTrance));
		}

		// A goal is added once; checking steps it, and completing a main goal (not silently) asks for the
		// journal notice.
		[Fact]
		public void GoalStatementsAddAndStepGoals()
		{
			var (session, script) = Run(
				"add-goal FindSisters #steps:2",
				"add-goal FindSisters #steps:5",
				"add-goal FindAshes #subgoal",
				"check-goal FindSisters",
				"check-goal FindAshes");
			fixture.Invoke(() =>
			{
				var goal = session.GetGoal(GoalId.FindSisters);
				// After one check the goal is at step 1 and not completed, and one more check
				// completes it below, so it has 2 steps; the second add-goal with #steps:5 changed
				// nothing.
				Assert.Equal(1, goal.CurrentStep);
				Assert.False(goal.IsCompleted);
				Assert.True(session.GetGoal(GoalId.FindAshes).IsCompleted);
				// Completing the FindAshes subgoal did not ask for the journal notice.
				Assert.False(session.PendingJournalUpdatedNotification);
				session.ScriptMachine.DoScript(Compile(session, "check-goal FindSisters #silent"));
				Assert.True(goal.IsCompleted);
				// A main goal completed with #silent does not ask for the notice either.
				Assert.False(session.PendingJournalUpdatedNotification);
				session.ScriptMachine.DoScript(Compile(session, "add-goal FindMotorcycle", "check-goal FindMotorcycle"));
				// FindMotorcycle has no step count, so one check completes it, and as a main goal
				// completed without #silent it asks for the notice.
				Assert.True(session.PendingJournalUpdatedNotification);
			});
		}
	}
}
