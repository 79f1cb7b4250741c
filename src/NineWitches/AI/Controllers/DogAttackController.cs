/*
 * Drives an attacking dog through three states: bark, charge and bite. Bark stands and faces the
 * enemy, then hands over to charge, which gives one move order per entry. Charge bites when a
 * melee attack becomes possible during the move, and goes back to bark once the dog stops. Bite
 * applies its damage on the first transition check, then holds for 700 ms before charging again.
 * It starts in bark.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using NineWitches.Characters;

using SylaTo;

using TinyEngine;

namespace NineWitches.AI.Controllers
{
	public sealed class DogAttackController : CombatController<Dog>
	{
		private sealed class BarkState : ThingControllerState<DogAttackController>
		{
			private SoundCueInstance soundInstance;
			private int stateChangeCooldown;

			public BarkState(DogAttackController controller) : base(controller)
			{
			}

			protected override void OnEnter()
			{
				Host.StopMoving();
				Controller.Host.FaceToEnemy();
				// Wait of 500–1000 ms, counted only after any bark sound has finished.
				stateChangeCooldown = GameHelper.RandomNext(500, 1000);
				if (!Host.IsCreature)
				{
					soundInstance = Host.PlaySoundCue(SoundCueName.GermanDogBark);
					// The bark animation plays only if the sound actually started.
					if (soundInstance != null)
					{
						Host.PlayAnimation(AnimationNames.Bark);
					}
				}
			}

			protected override void OnExit()
			{
				Host.StopMoving();
				soundInstance?.Stop();
				soundInstance = null;
			}

			protected override void OnUpdate(GameTime gameTime)
			{
				// While the sound plays, the countdown is frozen; once the sound ends the instance
				// is cleared and the countdown resumes on the next update.
				if (soundInstance == null)
				{
					if (stateChangeCooldown > 0)
					{
						stateChangeCooldown -= gameTime.ElapsedGameTime.Milliseconds;
						return;
					}
				}
				else if (soundInstance.State != SoundState.Playing)
				{
					Host.StopMoving();
					soundInstance = null;
				}
			}

			public override IThingControllerState ShouldTransitionTo()
			{
				if (stateChangeCooldown > 0)
				{
					return null;
				}
				return Controller.chargeState;
			}
		}

		private sealed class BiteState : ThingControllerState<DogAttackController>
		{
			private bool biteCompleted;

			public BiteState(DogAttackController controller) : base(controller)
			{
			}

			protected override void OnEnter()
			{
				// Reset on each entry because the same state object is reused for every bite.
				biteCompleted = false;
				Host.StopMoving();
				Controller.Host.FaceToEnemy();
				Host.Bite();
			}

			public override IThingControllerState ShouldTransitionTo()
			{
				if (biteCompleted)
				{
					return Controller.chargeState;
				}
				// Damage is applied on the first check after entering, and the 700 ms pause keeps
				// the dog in this state before charging again.
				Host.ApplyBite(Host.Enemy);
				biteCompleted = true;
				Controller.PauseStateTransition(700);
				return null;
			}
		}

		private sealed class ChargeState : ThingControllerState<DogAttackController>
		{
			/// <summary>
			/// Limits the state to one move order per entry; it stays false, and is retried, while
			/// no attack position can be found.
			/// </summary>
			private bool moved;

			public ChargeState(DogAttackController controller) : base(controller)
			{
			}

			protected override void OnEnter()
			{
				base.OnEnter();
				moved = false;
			}

			protected override void OnExit()
			{
				base.OnExit();
				Host.FaceToEnemy();
			}

			protected override void OnUpdate(GameTime gameTime)
			{
				if (moved == false && !Host.IsMoving)
				{
					// Beyond 20 units it runs to the melee position beside the enemy; closer than
					// that it moves to a random spot in the walk area instead.
					if (Host.EnemyDistance > 20)
					{
						var attackPosition = Controller.GetMeleeAttackPosition();
						if (attackPosition != null)
						{
							Host.MoveWithinWalkArea(attackPosition.Value);
							moved = true;
						}
					}
					else
					{
						Host.MoveRandomlyWithinWalkArea();
						moved = true;
					}
				}
			}

			public override IThingControllerState ShouldTransitionTo()
			{
				// A bite can only start while the dog is still moving; stopping without one sends
				// it back to bark.
				if (Host.IsMoving)
				{
					if (Host.CanPerformMeleeAttack())
					{
						return Controller.biteState;
					}
				}
				else
				{
					return Controller.barkState;
				}
				return null;
			}
		}

		private readonly BarkState barkState;
		private readonly BiteState biteState;
		private readonly ChargeState chargeState;

		public DogAttackController(Dog host) : base(host)
		{
			barkState = new BarkState(this);
			biteState = new BiteState(this);
			chargeState = new ChargeState(this);
		}

		protected override void OnStart()
		{
			base.OnStart();
			ChangeState(barkState);
		}
	}
}
