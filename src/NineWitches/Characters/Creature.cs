/*
 * Defines a cannon-fodder creature: the constructor fixes its sounds and blood, and rolls its
 * health and speeds. Out of combat, OnUpdate counts down a random 5 to 30 second timer that makes
 * it wander within its walk area and sometimes hiss. In combat it counts down a 10 second timer,
 * after which GetCurrentEnemy can switch its target to the professor. BeginTeleport and
 * EndTeleport fade it out and back in, and they only act when AllowTeleportation is set.
 */
using System;
using Microsoft.Xna.Framework;
using NineWitches.AI.Controllers;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Characters
{
	[TinyEntity]
	public sealed class Creature : Character
	{
		public Creature(string name) : base(name)
		{
			AllowInteraction = false;
			BloodKind = BloodKind.Creature;
			DeathSound = SoundHelper.GetSoundCue(SoundCueName.CreatureDeath);
			DisplayName = "Characters.Creature";
			HitSound = SoundHelper.GetSoundCue(SoundCueName.CreaturePain);
			IgnoreHitAnimation = false;
			IsCannonFodder = true;
			MaximumHealth = GameHelper.RandomNext(25, 30);
			HealthMeterVisibility = HealthMeterVisibility.Hidden;
			UseTerrainSounds = false;
			VoiceSound = SoundHelper.GetSoundCue(SoundCueName.VoiceCreature);

			// Assigning Agility here also rolls the first speeds through its setter.
			Agility = CreatureAgility.Average;
		}

		private CreatureController combatController;
		private Int32 randomWalkCooldown;

		private CreatureAgility movementPreset;
		/// <summary>
		/// Milliseconds of combat left before the creature may retarget the professor. It stops at
		/// zero or below and is only refilled when combat begins.
		/// </summary>
		private Int32 targetProfessorCooldown;

		private void ResetRandomWalkCooldown()
		{
			randomWalkCooldown = GameHelper.RandomNext(5000, 30000);
		}

		private void ResetTargetProfessorCooldown()
		{
			targetProfessorCooldown = 10000;
		}

		protected override DamageableThing GetCurrentEnemy()
		{
			DamageableThing enemy = base.GetCurrentEnemy();
			if (enemy == null) return null;

			// The creature only redirects when the cooldown has run out, the professor can be
			// targeted and the current enemy is more than 100 units away.
			if (targetProfessorCooldown <= 0 && enemy != NWGame.Session.Professor && NWGame.Session.Professor.CanBeTargeted && DistanceTo(enemy) > 100f)
			{
				CustomEnemy = NWGame.Session.Professor;
				enemy = CustomEnemy;
			}

			return enemy;
		}

		protected override void OnBeginCombat()
		{
			if (combatController == null)
			{
				combatController = new CreatureController(this);
			}

			Controller = combatController;
			ResetTargetProfessorCooldown();
		}

		protected override void OnLoadContent()
		{
			base.OnLoadContent();
			ResetRandomWalkCooldown();
		}

		protected override void OnParentChanged()
		{
			base.OnParentChanged();
			Agility = CreatureAgility.Average;
			// Reparenting restores the default agility, which rolls the speeds again. It also
			// turns off wandering and target keeping and revives the creature.
			AllowRandomWalk = false;
			KeepTarget = false;
			Revive();
		}

		protected override void OnUnloadContent()
		{
			base.OnUnloadContent();
			Tweens.Clear();
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);

			if (targetProfessorCooldown > 0 && IsCombating)
			{
				targetProfessorCooldown -= gameTime.ElapsedGameTime.Milliseconds;
			}

			if (!IsCombating && AllowRandomWalk && !IsMovingToWaypoint)
			{
				// The wander timer only runs while the creature is idle, allowed to wander and not
				// heading to a waypoint. At zero it restarts before moving, so the next wander
				// waits a fresh 5 to 30 seconds.
				if (randomWalkCooldown > 0) randomWalkCooldown -= gameTime.ElapsedGameTime.Milliseconds;

				if (randomWalkCooldown <= 0)
				{
					ResetRandomWalkCooldown();
					MoveRandomlyWithinWalkArea(30, 80);

					if (DiceBag.Dice10.Roll() < 4)
					{
						SoundHelper.Play(SoundCueName.CreatureHiss);
					}
				}
			}
		}

		[TinyProperty(CodingContext.Any)]
		public CreatureAgility Agility
		{
			get { return movementPreset; }
			set
			{
				movementPreset = value;

				switch (value)
				{
					case CreatureAgility.Slow:
						Speed = 20F;
						AllowFastSpeed = false;
						break;

					case CreatureAgility.Fast:
						AllowFastSpeed = true;
						Speed = GameHelper.RandomNext(30, 35);
						FastSpeed = GameHelper.RandomNext(80, 90);
						SpeedTweenDuration = GameHelper.RandomNext(1000, 2000);
						break;

					// Average and any value not listed share this preset.
					default:
						AllowFastSpeed = true;
						Speed = GameHelper.RandomNext(30, 35);
						FastSpeed = GameHelper.RandomNext(50, 65);
						SpeedTweenDuration = GameHelper.RandomNext(2000, 4000);
						break;
				}
			}
		}

		[TinyProperty(CodingContext.Any)]
		public Boolean AllowRandomWalk
		{
			get;
			set;
		}

		[TinyProperty(CodingContext.Any)]
		public Boolean AllowTeleportation
		{
			get;
			set;
		}

		public void BeginTeleport()
		{
			if (AllowTeleportation)
			{
				ShowVanishEffect();
				IsHittable = false;
				// The creature becomes unhittable and fades to transparent over 300 ms. StopMoving
				// runs when the fade completes.
				Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, Color, Color.Transparent, 300, StopMoving);
			}
		}

		[TinyMethod(CodingContext.Execution)]
		public void EndTeleport()
		{
			EndTeleport(Position);
		}

		public void EndTeleport(Vector2 position)
		{
			if (AllowTeleportation)
			{
				StopMoving();
				Position = position;
				IsHittable = true;
				// It fades back in to white, not to the color it had before the teleport.
				Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, Color.Transparent, Color.White, 300);
				ShowVanishEffect();
			}
		}

		public override Boolean IsCreature => true;

		public override Boolean IsEnemyOf(DamageableThing thing)
		{
			// Creatures never count other creatures as enemies.
			return !(thing is Creature) && base.IsEnemyOf(thing);
		}
	}
}
