using System.Reflection;
using Microsoft.Xna.Framework;
using NineWitches;
using NineWitches.AI.Controllers;
using NineWitches.Characters;
using NineWitches.Items;
using NineWitches.VisualEffects;
using SylaTo;
using TinyEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class CombatTests
	{
		private readonly GameFixture fixture;

		public CombatTests(GameFixture fixture) => this.fixture = fixture;

		// A shot spends one round and its bullet wounds the enemy in its line; an empty gun does not fire.
		[Fact]
		public void ShootingSpendsAmmoAndTheBulletHitsTheEnemy()
		{
			var session = StartAmbush();
			var akiro = session.Akiro;
			var soldier = session.GetEntity<Soldier>("Soldier");
			var nambu = Assert.IsType<Nambu>(akiro.Item);
			int health = 0;
			fixture.Invoke(() =>
			{
				// The next two uses of a pistol forced to jam never jam.
				nambu.ForceJam = true;
				health = soldier.Health;
				Assert.True(akiro.UseItem());
				Assert.Equal(nambu.MaximumCount - 1, nambu.Count);
			});
			Assert.True(fixture.StepUntil(() => soldier.Health < health, 120));
			Assert.Equal(1, soldier.HitCount);

			Assert.True(fixture.StepUntil(() => !akiro.IsUsingItem, 120));
			fixture.Invoke(() =>
			{
				nambu.Count = 0;
				Assert.False(akiro.UseItem());
				Assert.Equal(0, nambu.Count);
			});
		}

		// A jammed pistol takes the shot without firing, and Akiro cannot shoot until he has cleared it.
		[Fact]
		public void AJammedPistolFiresAgainOnlyOnceCleared()
		{
			var session = StartAmbush();
			var akiro = session.Akiro;
			var nambu = Assert.IsType<Nambu>(akiro.Item);
			fixture.Invoke(() => nambu.ForceJam = true);
			for (int i = 0; i < 2; i++)
			{
				Assert.True(fixture.Invoke(() => akiro.UseItem()));
				Assert.True(fixture.StepUntil(() => !akiro.IsUsingItem, 120));
			}

			fixture.Invoke(() =>
			{
				Assert.True(akiro.UseItem());
				Assert.IsType<AkiroJammedPistolState>(akiro.CharacterState);
				Assert.False(akiro.UseItem());
				Assert.Equal(nambu.MaximumCount - 2, nambu.Count);
			});
			Assert.True(fixture.StepUntil(() => akiro.IsIdle, 120));
			fixture.Invoke(() =>
			{
				Assert.True(akiro.UseItem());
				Assert.Equal(nambu.MaximumCount - 3, nambu.Count);
			});
		}

		// A swing wounds an enemy within reach of the blade and misses one farther away.
		[Fact]
		public void AMeleeSwingHitsOnlyAnEnemyWithinReach()
		{
			var session = StartAmbush();
			var akiro = session.Akiro;
			var soldier = session.GetEntity<Soldier>("Soldier");
			fixture.Invoke(() =>
			{
				// A blade with a fixed damage of 3 and a 32-pixel frame of placeholder art to strike with.
				var blade = new MeleeWeapon(null) { Damage = new DiceRoll(1, 1, 2), Atlas = NWGame.CharactersAtlas, AtlasFolder = "Akiro" };
				blade.Animations.Add("Stand").Frames.Add("Stand01", 100);
				blade.PlayAnimation("Stand");
				akiro.Item = blade;
				soldier.Position = new Vector2(280, 150);
			});
			fixture.Step();
			fixture.Invoke(() =>
			{
				Assert.True(akiro.UseItem());
				Assert.Equal(0, soldier.HitCount);
			});
			Assert.True(fixture.StepUntil(() => !akiro.IsUsingItem, 120));
			fixture.Invoke(() =>
			{
				soldier.Position = new Vector2(210, 150);
				var health = soldier.Health;
				Assert.True(akiro.UseItem());
				Assert.Equal(1, soldier.HitCount);
				Assert.Equal(health - 3, soldier.Health);
			});
		}

		// A bullet's impact on wood bursts 8 splinters, where a plain hit bursts 4.
		[Fact]
		public void ABulletsImpactBurstsByTheTargetsMaterial()
		{
			var session = StartAmbush();
			var soldier = session.GetEntity<Soldier>("Soldier");
			fixture.Invoke(() =>
			{
				soldier.Material = Material.Wood;
				((Nambu)session.Akiro.Item).ForceJam = true;
				Assert.True(session.Akiro.UseItem());
			});
			Assert.True(fixture.StepUntil(() => soldier.HitCount == 1, 120));
			fixture.Invoke(() =>
			{
				var particles = (ParticleEffect)typeof(HitImpactEffect).GetField("particles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(session.HitImpacts[0]);
				Assert.Equal(8, particles.ParticlesPerBurst);
			});
		}

		// A dog that fights Akiro from his left charges to his near, left side.
		[Fact]
		public void ADogChargesToTheNearSideOfItsEnemy()
		{
			var session = StartAmbush();
			GermanDog dog = null;
			fixture.Invoke(() =>
			{
				dog = new GermanDog("Dog") { MaximumHealth = 10, HitArea = new Rectangle(0, 0, 16, 8) };
				session.Room.Inventory.Add(dog);
				dog.Position = new Vector2(100, 150);
				Assert.True(session.AddEnemy(dog));
			});
			// One frame lets the dog take Akiro as its enemy.
			fixture.Step();
			fixture.Invoke(() =>
			{
				var attackPosition = (Vector2?)typeof(CombatController<Dog>).GetMethod("GetMeleeAttackPosition", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dog.Controller, null);
				Assert.True(attackPosition.Value.X < session.Akiro.HitBox.Left);
			});
		}

		/// <summary>
		/// Starts a new game, takes the Hall's exit to the yard and runs the yard's ambush: the soldier is placed,
		/// armed and made an enemy, and the combat begins, which puts the Nambu in Akiro's hands. The soldier is
		/// then left without its controller and stood in Akiro's line of fire.
		/// </summary>
		private NWSession StartAmbush()
		{
			var session = NewGame.Start(fixture);
			fixture.Invoke(() =>
			{
				// What the declarations of the pistol and the soldier set: ammunition, a fixed damage of 3, health.
				var nambu = session.GetEntity<Nambu>("Nambu");
				nambu.AllowDegradation = true;
				nambu.MaximumCount = 8;
				nambu.Damage = new DiceRoll(1, 1, 2);
				nambu.Recharge();
				var soldier = session.GetEntity<Soldier>("Soldier");
				soldier.MaximumHealth = 10;
				session.CombatDifficulty = CombatDifficulty.Challenging;
				session.BeginOutcome(session.ScriptLibrary.GetOutcome("HallExit"), session.GetEntity<Thing>("HallExit"));
			});
			Assert.True(fixture.StepUntil(() => session.Room.Name == "Yard" && !session.IsAwaiting, 600));
			fixture.Invoke(() => session.AwaitScript(session.ScriptLibrary.GetRoutine("Yard-Ambush")));
			Assert.True(fixture.StepUntil(() => session.IsCombatInProgress && !session.IsAwaiting, 600));
			fixture.Invoke(() =>
			{
				var soldier = session.GetEntity<Soldier>("Soldier");
				// The characters' frames are in the Characters atlas (see AnimationData.xml).
				soldier.Atlas = NWGame.CharactersAtlas;
				session.Akiro.Atlas = NWGame.CharactersAtlas;
				soldier.Controller = null;
				session.Akiro.StopMoving();
				session.Akiro.Position = new Vector2(200, 150);
				soldier.Position = new Vector2(260, 150);
				session.Akiro.FaceTo(soldier);
			});
			// One frame lets the held pistol turn where Akiro faces.
			fixture.Step();
			return session;
		}
	}
}
