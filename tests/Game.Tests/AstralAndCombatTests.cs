using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NineWitches;
using NineWitches.Characters;
using NineWitches.Items;
using NineWitches.UI;
using SylaTo;
using TinyEngine;
using Xunit;
using Plane = NineWitches.Plane;

namespace Game.Tests
{
	/// <summary>
	/// The Professor's astral jobs (trance, perception, suggestion), combat and its difficulty, and the pause menu,
	/// played with keys from a new game of the shipped data.
	/// </summary>
	[Collection("Game")]
	public class AstralAndCombatTests
	{
		private readonly GameFixture fixture;

		public AstralAndCombatTests(GameFixture fixture) => this.fixture = fixture;

		private void Press(Keys key)
		{
			// Input is suspended for 100 ms after each avatar selection; a player's key comes later.
			Assert.True(fixture.StepUntil(() => !InputEngine.IsSuspended, 60));
			fixture.Press(key, 3, 2);
		}

		/// <summary>Holds a key until the condition holds; false if it never did.</summary>
		private bool Hold(Keys key, Func<bool> condition, int maxFrames)
		{
			Assert.True(fixture.StepUntil(() => !InputEngine.IsSuspended, 60));
			return fixture.Hold(key, condition, maxFrames);
		}

		// As the Professor, Right sends the soul out (the soul becomes the avatar on the astral plane);
		// as the soul, Right brings it back and the Professor wakes.
		[Fact]
		public void TranceSendsTheSoulOutAndBringsItBack()
		{
			var session = StartAsSoul();
			Assert.True(fixture.Invoke(() => session.Professor.IsInTrance && session.AstralPlane.IsVisible && session.Soul.IsInRoom));

			Press(Keys.Right);
			Assert.True(fixture.StepUntil(() => session.Professor.IsCurrentAvatar && !session.Professor.IsInTrance && !session.AstralPlane.IsVisible, 600));
			Assert.Equal(Plane.Earth, fixture.Invoke(() => session.CurrentPlane));
		}

		// As the soul, Up stops it and plays its perception, whose aura reaches the things around it.
		[Fact]
		public void TheSoulPerceivesWithUp()
		{
			var session = StartAsSoul();
			// Between the cabinet and Hermann, some 60 to 70 pixels from each.
			fixture.Invoke(() => session.Soul.Position = new Vector2(170, 150));
			Press(Keys.Up);
			fixture.Invoke(() =>
			{
				Assert.Equal("Perceive", session.Soul.CurrentAnimation.Name);
				Assert.False(session.Soul.IsMoving);
				Assert.NotEqual(0, session.PerceptionTargetParticles.Count);
			});
		}

		// The soul talks to Hermann (Down) and links with his mind; planting a thought with nothing
		// targeted (Down) walks him to the soul; the link breaks once he is more than 190 pixels away.
		[Fact]
		public void TheSoulPlantsAThoughtInHermann()
		{
			var session = StartAsSoul();
			var hermann = session.GetEntity<Character>("Hermann");
			fixture.Invoke(() => session.Soul.Position = new Vector2(170, 150));
			Assert.True(Hold(Keys.D, () => session.Soul.InteractiveTarget == hermann, 300));
			Press(Keys.Down);
			Assert.True(fixture.StepUntil(() => session.IsSuggestionInProgress && session.AllowInteractions, 120));
			Assert.Same(hermann, fixture.Invoke(() => session.SuggestedCharacter));
			Assert.False(fixture.Invoke(() => session.CanSave));

			fixture.Invoke(() => session.Soul.Position = new Vector2(60, 150));
			Assert.True(fixture.StepUntil(() => session.Soul.InteractiveTarget == null, 60));
			Press(Keys.Down);
			Assert.True(fixture.StepUntil(() => !session.IsAwaiting && !hermann.IsMoving && hermann.DistanceTo(session.Soul) < 40, 900));

			fixture.Invoke(() => hermann.Position = new Vector2(300, 150));
			Assert.True(fixture.StepUntil(() => !session.IsSuggestionInProgress, 30));
		}

		// Escape opens the pause menu over the session and pauses it; Escape on its root resumes.
		[Fact]
		public void EscapePausesAndResumes()
		{
			var session = NewGame.Start(fixture);
			Press(Keys.Escape);
			Assert.True(fixture.StepUntil(() => TinyGame.Instance.CurrentScene is PauseMenuScene, 60));
			var akiro = fixture.Invoke(() => session.Akiro.Position);
			Assert.False(Hold(Keys.A, () => session.Akiro.Position != akiro, 30));

			Press(Keys.Escape);
			Assert.True(fixture.StepUntil(() => TinyGame.Instance.CurrentScene == session, 60));
		}

		// Walking into the yard's gate starts the ambush: Akiro (100 health) holds the Nambu with its eight
		// rounds, the soldier (10 health) shoots back; Right fires one round.
		[Fact]
		public void TheAmbushArmsBothSidesAndRightShoots()
		{
			var session = StartAmbush();
			var akiro = session.Akiro;
			var soldier = session.GetEntity<Soldier>("Soldier");
			fixture.Invoke(() =>
			{
				var nambu = Assert.IsType<Nambu>(akiro.Item);
				Assert.Equal(8, nambu.Count);
				Assert.Equal(10, soldier.Health);
				Assert.Equal(100, akiro.Health);
				Assert.IsType<Handgun>(soldier.Item);
				Assert.NotNull(soldier.Controller);
				nambu.ForceJam = true;
			});
			Assert.True(fixture.StepUntil(() => akiro.IsIdle, 120));
			Press(Keys.Right);
			Assert.Equal(7, fixture.Invoke(() => ((Weapon)akiro.Item).Count));

			// The soldier's controller fires at Akiro.
			Assert.True(fixture.StepUntil(() => akiro.Health < 100, 900));
		}

		// Up makes Akiro dodge in combat; a second dodge waits for the cooldown.
		[Fact]
		public void UpDodgesInCombat()
		{
			var session = StartAmbush();
			var akiro = session.Akiro;
			fixture.Invoke(() => session.GetEntity<Soldier>("Soldier").Controller = null);
			Assert.True(fixture.StepUntil(() => akiro.IsIdle, 120));
			var start = fixture.Invoke(() => akiro.PositionX);
			Assert.True(Hold(Keys.Up, () => akiro.CharacterState is CharacterDodgeState, 10));
			Assert.True(fixture.StepUntil(() => akiro.IsIdle, 60));
			// Facing the soldier on his right, Akiro rolls that way.
			Assert.True(fixture.Invoke(() => akiro.PositionX) > start + 10);
		}

		// During the fight Down picks up the knife lying in the yard (Akiro's hands take it instead of
		// the pistol) and Right swings it.
		[Fact]
		public void TheKnifeIsPickedUpAndSwung()
		{
			var session = StartAmbush();
			var akiro = session.Akiro;
			var soldier = session.GetEntity<Soldier>("Soldier");
			fixture.Invoke(() =>
			{
				soldier.Controller = null;
				akiro.Position = new Vector2(150, 150);
			});
			Assert.True(fixture.StepUntil(() => akiro.IsIdle && akiro.InteractiveTarget?.Name == "PickableKnife", 120));
			Press(Keys.Down);
			Assert.True(fixture.StepUntil(() => akiro.Item is MeleeWeapon && !session.IsAwaiting, 120));

			Assert.True(fixture.StepUntil(() => akiro.IsIdle && session.AllowInteractions, 60));
			Assert.True(Hold(Keys.Right, () => akiro.IsUsingItem && akiro.Item is MeleeWeapon, 10));
		}

		// Easy, chosen in the pause menu during the fight, brings Satan in as Akiro's ally, whose
		// lightning kills the soldier, who leaves the fight; Challenging sends Satan away.
		[Fact]
		public void EasyDifficultyBringsSatanToFightTheSoldier()
		{
			var session = StartAmbush();
			var soldier = session.GetEntity<Soldier>("Soldier");
			// The fight stays open once the soldier has left it (the yard's routine would end it), so that
			// Challenging can send Satan away.
			fixture.Invoke(() => { soldier.Controller = null; session.OnEnemiesClearedEvent = null; });
			Assert.Equal(CombatDifficulty.Challenging, fixture.Invoke(() => session.CombatDifficulty));
			Assert.False(fixture.Invoke(() => session.Satan.IsInRoom));

			Press(Keys.Escape);
			Assert.True(fixture.StepUntil(() => TinyGame.Instance.CurrentScene is PauseMenuScene, 60));
			var menu = fixture.Invoke(() => (UIMenu)typeof(PauseMenuScene).GetField("menu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(TinyGame.Instance.CurrentScene));
			Choose(menu, MenuButtonKind.Settings);
			Press(Keys.Enter);
			Choose(menu, MenuButtonKind.Game);
			Press(Keys.Enter);
			Choose(menu, MenuButtonKind.CombatDifficulty);
			Press(Keys.Right);
			Assert.Equal(CombatDifficulty.Easy, fixture.Invoke(() => session.CombatDifficulty));
			for (int i = 0; i < 3; i++) Press(Keys.Escape);
			Assert.True(fixture.StepUntil(() => TinyGame.Instance.CurrentScene == session, 60));

			Assert.True(fixture.StepUntil(() => session.Satan.IsInRoom && session.Satan.IsCombating, 60));
			Assert.True(fixture.StepUntil(() => !soldier.IsAlive, 1800));
			// The dead enemy leaves the fight.
			Assert.True(fixture.StepUntil(() => session.EnemyCount == 0, 60));

			fixture.Invoke(() => session.CombatDifficulty = CombatDifficulty.Challenging);
			Assert.True(fixture.StepUntil(() => !session.Satan.IsInRoom, 60));
		}

		// With the shipped data, Right shoots the soldier dead; the last enemy leaving the fight runs the
		// yard's routine, which ends the combat, and saving is allowed again.
		[Fact]
		public void ShootingTheLastEnemyDeadEndsTheCombat()
		{
			var session = StartAmbush();
			var soldier = session.GetEntity<Soldier>("Soldier");
			fixture.Invoke(() => soldier.Controller = null);
			Assert.False(fixture.Invoke(() => session.CanSave));
			for (int i = 0; i < 20 && fixture.Invoke(() => soldier.IsAlive); i++)
			{
				Assert.True(fixture.StepUntil(() => session.Akiro.IsIdle, 300));
				Press(Keys.Right);
			}

			Assert.True(fixture.StepUntil(() => !session.IsCombatInProgress && !session.IsAwaiting, 600));
			Assert.True(fixture.Invoke(() => session.CanSave));
			// The pistol, taken away as the combat ends, leaves Akiro free to walk and interact again.
			Assert.True(fixture.StepUntil(() => session.Akiro.IsIdle, 60));

			// A save made there, loaded with Akiro standing in the gate's trigger area, starts no fight again.
			fixture.Invoke(() =>
			{
				session.Akiro.Position = new Vector2(240, 150);
				Assert.True(session.Save(1));
			});
			Assert.True(fixture.StepUntil(() => !session.IsSaving, 300));
			fixture.Invoke(() =>
			{
				NWGame.CloseSession();
				TinyGame.Instance.ClearScenes();
				NWGame.LoadSession("SaveGame1.sav");
				NWGame.Session.PushScene();
				NWGame.Session.Run();
			});
			var loaded = fixture.Invoke(() => NWGame.Session);
			Assert.True(fixture.StepUntil(() => loaded.Room != null && !loaded.IsAwaiting, 600));
			fixture.Step(30);
			Assert.False(fixture.Invoke(() => loaded.IsCombatInProgress || loaded.GetEntity<Soldier>("Soldier").IsAlive));
		}

		/// <summary>Moves the selection of the menu's current group down to the button of the kind.</summary>
		private void Choose(UIMenu menu, MenuButtonKind kind)
		{
			for (int i = 0; i < 8 && fixture.Invoke(() => menu.CurrentMenuGroup.SelectedButton?.ButtonKind != kind); i++)
			{
				Press(Keys.Down);
			}

			Assert.Equal(kind, fixture.Invoke(() => menu.CurrentMenuGroup.SelectedButton?.ButtonKind));
		}

		/// <summary>
		/// Starts a new game, switches to the Professor (Ctrl) in the Hall, where Hermann stands at 220,140, and
		/// sends out his soul (Right).
		/// </summary>
		private NWSession StartAsSoul()
		{
			var session = NewGame.Start(fixture);
			// NewGame.Start pops the opening bubbles while they type, which leaves the speaker talking; a player's
			// first Enter ends the typing and the talk.
			fixture.Invoke(() => session.Professor.EndTalking());
			Assert.True(fixture.StepUntil(() => session.Akiro.IsIdle, 300));
			Press(Keys.LeftControl);
			Assert.True(fixture.StepUntil(() => session.Professor.IsCurrentAvatar && session.Professor.IsIdle && session.AllowInteractions, 120));
			Press(Keys.Right);
			Assert.True(fixture.StepUntil(() => session.Soul.IsCurrentAvatar && session.CurrentPlane == Plane.Astral && session.AllowInteractions, 600));
			return session;
		}

		/// <summary>
		/// Starts a new game and walks Akiro (D) out of the Hall and into the yard's gate, which starts the ambush.
		/// </summary>
		private NWSession StartAmbush()
		{
			var session = NewGame.Start(fixture);
			fixture.Invoke(() => session.Akiro.Position = new Vector2(280, 150));
			Assert.True(Hold(Keys.D, () => session.Room.Name == "Yard", 300));
			Assert.True(fixture.StepUntil(() => !session.IsAwaiting, 600));
			fixture.Invoke(() => session.Akiro.Position = new Vector2(200, 150));
			Assert.True(Hold(Keys.D, () => session.IsCombatInProgress, 300));
			Assert.True(fixture.StepUntil(() => session.AllowInteractions, 600));
			return session;
		}
	}
}
