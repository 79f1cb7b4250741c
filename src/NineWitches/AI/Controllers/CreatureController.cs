/*
 * Drives a creature in combat with idle, attack and teleport states. Idle charges toward the enemy
 * on randomised cooldowns and sometimes hisses. Attack uses the weapon whenever a melee hit is
 * possible. A health change arms an 800 ms teleport countdown, and when it runs out this
 * controller's update sets pendingTeleport. Idle and attack check that flag first and switch to
 * teleport, which clears it, hides the creature, and then brings it back near the avatar or its
 * follower.
 */
using Microsoft.Xna.Framework;

using NineWitches.Characters;
using NineWitches.Items;

using SylaTo;

using TinyEngine;

namespace NineWitches.AI.Controllers
{
	public sealed class CreatureController : CombatController<Creature>
	{
		private sealed class AttackState : ThingControllerState<CreatureController>
		{
			private int attackCooldown;

			public AttackState(CreatureController controller) : base(controller)
			{
			}

			protected override void OnEnter()
			{
				Host.StopMoving();
				// Cleared so the exit check below only sees hits landed during this swing.
				Host.HitCount = 0;
				Controller.Host.FaceToEnemy();
				Host.UseItem();
				attackCooldown = 1000;
			}

			protected override void OnUpdate(GameTime gameTime)
			{
				base.OnUpdate(gameTime);
				if (attackCooldown > 0)
				{
					attackCooldown -= gameTime.ElapsedGameTime.Milliseconds;
				}
			}

			public override IThingControllerState ShouldTransitionTo()
			{
				// No transition while the item is still in use; a pending teleport then takes
				// priority over returning to idle.
				if (!Host.IsUsingItem)
				{
					if (Controller.pendingTeleport)
					{
						return Controller.teleportState;
					}
					// Returns to idle after one second, or earlier if this attack landed a hit.
					if (attackCooldown <= 0 || Host.HitCount > 0)
					{
						return Controller.idleState;
					}
				}
				return null;
			}
		}

		private sealed class IdleState : ThingControllerState<CreatureController>
		{
			private int chargeCooldown;
			private int hissCooldown;

			public IdleState(CreatureController controller) : base(controller)
			{
			}

			private void Charge()
			{
				// A successful move waits 2–4 s before charging again; a failed one retries after
				// 300 ms.
				if (Controller.Charge())
				{
					ResetChargeCooldown();
				}
				else
				{
					this.chargeCooldown = 300;
				}
			}

			private void Hiss()
			{
				if (DiceBag.Dice10.Roll() < 5)
				{
					Host.PlaySoundCue(SoundCueName.CreatureHiss);
				}
				// The cooldown resets whether or not the roll plays the sound, so a hiss is
				// attempted every 7–13 s.
				ResetHissCooldown();
			}

			private void ResetChargeCooldown()
			{
				this.chargeCooldown = GameHelper.RandomNext(2000, 4000);
			}

			private void ResetHissCooldown()
			{
				this.hissCooldown = GameHelper.RandomNext(7000, 13000);
			}

			protected override void OnEnter()
			{
				base.OnEnter();
				Charge();
				ResetHissCooldown();
				Host.HitCount = 0;
			}

			protected override void OnUpdate(GameTime gameTime)
			{
				base.OnUpdate(gameTime);
				// A landed hit zeroes the charge cooldown so the next transition check can charge
				// again right away.
				if (Host.HitCount > 0)
				{
					Host.HitCount = 0;
					chargeCooldown = 0;
				}
				else if (chargeCooldown > 0)
				{
					chargeCooldown -= gameTime.ElapsedGameTime.Milliseconds;
				}
				if (hissCooldown > 0)
				{
					hissCooldown -= gameTime.ElapsedGameTime.Milliseconds;
					if (hissCooldown <= 0)
					{
						Hiss();
					}
				}
			}

			public override IThingControllerState ShouldTransitionTo()
			{
				if (Controller.pendingTeleport)
				{
					return Controller.teleportState;
				}
				if (Host.CanPerformMeleeAttack())
				{
					return Controller.attackState;
				}
				// Re-charges only with no teleport countdown running and when there is no
				// destination or it lies more than 20 units from the enemy, so the path is not
				// reissued while the enemy stays near the target.
				if (chargeCooldown <= 0)
				{
					var enemy = Host.Enemy;
					if (enemy != null && Controller.teleportCooldown <= 0)
					{
						if (!Host.MoveToDestination.HasValue || Vector2.Distance(Host.MoveToDestination.Value, enemy.Position) > 20)
						{
							Charge();
						}
					}
				}
				return null;
			}
		}

		private sealed class TeleportState : ThingControllerState<CreatureController>
		{
			private bool endTeleport;

			public TeleportState(CreatureController controller) : base(controller)
			{
			}

			protected override void OnEnter()
			{
				// Makes the first transition check after the pause finish the teleport, and the
				// one after that return to idle.
				endTeleport = true;
				Controller.pendingTeleport = false;
				Host.Vibrate(1200, 0.2f);
				Host.PlaySoundCue(SoundCueName.EvilLaugh);
				Host.BeginTeleport();
				// Keeps the creature out of sight for 4–8 s before ShouldTransitionTo runs.
				Controller.PauseStateTransition(GameHelper.RandomNext(4000, 8000));
			}

			public override IThingControllerState ShouldTransitionTo()
			{
				if (endTeleport)
				{
					endTeleport = false;
					Thing25D destinationThing = NWGame.Session.Avatar?.Follower;
					// Picks the avatar's follower unless there is none or the d10 roll is at most
					// 7, in which case it uses the avatar; with neither, it uses the host itself.
					if (destinationThing == null || DiceBag.Dice10.Roll() <= 7)
					{
						destinationThing = NWGame.Session.Avatar;
					}
					var destination = Host.Location.WalkArea.RandomWalkablePoint(destinationThing ?? Host, 20, 40);
					Host.EndTeleport(destination);
					// Gives the reappearance 500 ms before the switch back to idle.
					Controller.PauseStateTransition(500);
					return null;
				}
				return Controller.idleState;
			}
		}

		private readonly AttackState attackState;
		private readonly IdleState idleState;
		private readonly TeleportState teleportState;

		private bool pendingTeleport;

		/// <summary>
		/// Runs only while no teleport is pending; set in OnHealthChanged and not re-armed while it
		/// is still counting.
		/// </summary>
		private int teleportCooldown;

		public CreatureController(Creature host) : base(host)
		{
			attackState = new AttackState(this);
			idleState = new IdleState(this);
			teleportState = new TeleportState(this);
		}

		protected override void OnStart()
		{
			base.OnStart();
			ChangeState(idleState);
			Host.EquipWeapon();
		}

		protected override void OnHealthChanged()
		{
			base.OnHealthChanged();
			// Only creatures allowed to teleport and above 20% health start the countdown; they
			// stop moving so they don't charge meanwhile.
			if (Host.AllowTeleportation && Host.HealthRatio > 0.2f && teleportCooldown <= 0)
			{
				teleportCooldown = 800;
				Host.StopMoving();
			}
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);
			if (teleportCooldown > 0 && !this.pendingTeleport)
			{
				this.teleportCooldown -= gameTime.ElapsedGameTime.Milliseconds;
				if (teleportCooldown <= 0)
				{
					this.pendingTeleport = true;
				}
			}
		}
	}
}
