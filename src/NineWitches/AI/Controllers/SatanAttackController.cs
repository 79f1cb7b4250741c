/*
 * Drives Satan through idle, approach, cast and laugh states. Idle turns to face the enemy about
 * once a second for a 1 s wait, or 3 s while he is appearing, and switches to approach whenever
 * Akiro is more than 100 units away. Cast strikes the enemy and nearby lightning targets.
 * Afterwards it laughs if no enemies remain, or only one with HellImmunity, and otherwise returns
 * to idle. Unlike CombatController, it does not detach when the enemy is gone; idle simply stays
 * put.
 */
using System;

using Microsoft.Xna.Framework;

using NineWitches.Characters;
using NineWitches.Items;

using SylaTo;

using TinyEngine;

namespace NineWitches.AI.Controllers
{
	public sealed class SatanAttackController : ThingController<Satan>
	{
		private sealed class IdleState : ThingControllerState<SatanAttackController>
		{
			private int faceToEnemyCooldown;
			private int stateChangeCooldown;

			public IdleState(SatanAttackController controller) : base(controller)
			{
			}

			protected override void OnEnter()
			{
				Host.StopMoving();
				// Appearing stretches the wait to 3000 ms; otherwise it is 1000 ms.
				stateChangeCooldown = Host.IsAppearing ? 3000 : 1000;
			}

			protected override void OnUpdate(GameTime gameTime)
			{
				if (stateChangeCooldown > 0)
				{
					stateChangeCooldown -= gameTime.ElapsedGameTime.Milliseconds;
					// Starts at 0 on first use, so the first update turns toward the enemy at once
					// and then every 1000 ms, but only while the wait is running. The value
					// carries over between entries.
					if (faceToEnemyCooldown >= 0)
					{
						faceToEnemyCooldown -= gameTime.ElapsedGameTime.Milliseconds;
						if (faceToEnemyCooldown <= 0)
						{
							Host.FaceToEnemy();
							faceToEnemyCooldown = 1000;
						}
					}
				}
			}

			public override IThingControllerState ShouldTransitionTo()
			{
				// Checked before the wait, so a distant Akiro pulls Satan away even mid-wait.
				if (Host.DistanceTo(NWGame.Session.Akiro) > 100)
				{
					return Controller.approachAvatarState;
				}
				if (stateChangeCooldown > 0)
				{
					return null;
				}
				if (Host.Enemy != null)
				{
					return Controller.castState;
				}
				return null;
			}
		}

		private sealed class ApproachAvatarState : ThingControllerState<SatanAttackController>
		{
			public ApproachAvatarState(SatanAttackController controller) : base(controller)
			{
			}

			protected override void OnEnter()
			{
				base.OnEnter();
				var avatar = NWGame.Session.Akiro;
				var destination = avatar.Position;
				// Targets where Akiro stood on entry; the position is not updated while walking.
				Host.MoveTo(destination);
			}

			public override IThingControllerState ShouldTransitionTo()
			{
				// Stops within 40 units, or when the move ends or fails, and goes back to idle.
				if (Host.DistanceTo(NWGame.Session.Akiro) < 40 || !Host.IsMoving)
				{
					return Controller.idleState;
				}
				return null;
			}
		}

		private sealed class CastState : ThingControllerState<SatanAttackController>
		{
			public CastState(SatanAttackController controller) : base(controller)
			{
			}

			protected override void OnEnter()
			{
				base.OnEnter();
				Host.FaceToEnemy();
				// Paired with TerminateActing in OnExit, so acting ends however the state is left.
				Host.BeginActing();
				Host.PlayAnimation("Cast", false);
				if (Host.Enemy != null)
				{
					NWGame.Session.Environment.HellLightningBolt.Show(Host.Enemy);
					// The enemy takes 50 energy damage, and each other damageable thing in the
					// location that passes IsLightningBoltTarget and is under 35 units from Satan
					// takes the same.
					Host.Enemy.GetHit(new DamageStats(Host, ImpactType.Energy, 50, true));
					for (var i = 0; i < Host.Location.Inventory.Count; i++)
					{
						if (Host.Location.Inventory[i] is DamageableThing target && target != Host.Enemy && Satan.IsLightningBoltTarget(target) && target.DistanceTo(Host) < 35)
						{
							target.GetHit(new DamageStats(Host, ImpactType.Energy, 50, true));
						}
					}
				}
			}

			protected override void OnExit()
			{
				base.OnExit();
				Host.TerminateActing();
			}

			public override IThingControllerState ShouldTransitionTo()
			{
				// Waits for the cast animation to finish before deciding what comes next.
				if (Host.IsPlayingAnimation)
				{
					return null;
				}
				var enemies = NWGame.Session.GetEnemies();
				if (enemies.Length == 0 || (enemies.Length == 1 && enemies[0].HellImmunity))
				{
					// Takes the avatar's effects before laughing.
					Host.Effects = NWGame.Session.Avatar.Effects;
					return Controller.laughState;
				}
				return Controller.idleState;
			}
		}

		private sealed class LaughState : ThingControllerState<SatanAttackController>
		{
			private SoundCueInstance soundInstance;

			public LaughState(SatanAttackController controller) : base(controller)
			{
			}

			protected override void OnEnter()
			{
				base.OnEnter();
				Host.BeginActing();
				Host.PlayAnimation("Laugh", true);
				soundInstance = Host.PlaySoundCue(SoundCueName.EvilLaugh);
			}

			protected override void OnExit()
			{
				base.OnExit();
				Host.TerminateActing();
			}

			public override IThingControllerState ShouldTransitionTo()
			{
				// Also returns to idle when the sound failed to start, so the state can't stall.
				if (soundInstance == null || !soundInstance.IsPlaying)
				{
					return Controller.idleState;
				}
				return null;
			}
		}

		private readonly ApproachAvatarState approachAvatarState;
		private readonly CastState castState;
		private readonly IdleState idleState;
		private readonly LaughState laughState;

		public SatanAttackController(Satan host) : base(host)
		{
			approachAvatarState = new ApproachAvatarState(this);
			castState = new CastState(this);
			idleState = new IdleState(this);
			laughState = new LaughState(this);
		}

		protected override void OnStart()
		{
			base.OnStart();
			ChangeState(idleState);
		}

		protected override void OnStop()
		{
			base.OnStop();
		}
	}
}
