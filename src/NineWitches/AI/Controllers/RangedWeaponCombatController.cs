using System;
using Microsoft.Xna.Framework;
using SylaTo;
using TinyEngine;

namespace NineWitches.AI.Controllers {
	/// <summary>
	/// Represents a controller designed for ranged weapon combat with a character.
	/// </summary>
	public sealed class RangedWeaponCombatController : CombatController<Character> {

		#region Fields
		/// <summary>
		/// One instance of each state is built per controller and reused, so each state resets its
		/// own fields in OnEnter.
		/// </summary>
		private readonly AttackState attackState;
		private readonly EscapeState escapeState;
		private readonly IdleState idleState;
		private readonly MoveAwayState moveAwayState;
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the distance between character and player used to "close to player".
		/// </summary>
		/// <value>The distance between character and player used to "close to player".</value>
		public Int32Range ApproachDistanceRange { get; set; } = new Int32Range(60, 120);

		/// <summary>
		/// Gets or sets the minimum time between shots.
		/// </summary>
		/// <value>The minimum time between shots.</value>
		public int AttackCooldown { get; set; } = 500;

		/// <summary>
		/// Gets or set the amount of shots per attack.
		/// </summary>
		/// <value>The amount of shots per attack.</value>
		public Int32Range AttackRate { get; set; } = new Int32Range(1);

		/// <summary>
		/// Gets or sets health ration  to "escape from player".
		/// </summary>
		/// <value>The health ration to "escape from player".</value>
		public float EscapeHealthRatio { get; set; } = 0.3f;

		/// <summary>
		/// Gets or sets the distance from character to player used to "escape from player".
		/// </summary>
		/// <value>The distance between character to player used to "escape from player".</value>
		public Int32Range EscapeRange { get; set; } = new Int32Range(150, 250);

		/// <summary>
		/// Gets or sets the maximum number of hit before evasion.
		/// </summary>
		/// <value>The hit count tolerance before evasion.</value>
		public int HitCountToleranceBeforeEvasion { get; set; } = 2;

		/// <summary>
		/// Gets or sets the distance between character and player used to "move away from player".
		/// </summary>
		/// <value>The distance between character and player used to "move away from player".</value>
		public Int32Range MoveAwayRange { get; set; } = new Int32Range(100, 150);
		#endregion

		#region Initialization
		/// <summary>
		/// Initializes a new instance of the <see cref="RangedWeaponCombatController"/> class.
		/// </summary>
		/// <param name="host">The controlled character.</param>
		public RangedWeaponCombatController(Character host) : base(host) {
			idleState = new IdleState(this);
			attackState = new AttackState(this);
			escapeState = new EscapeState(this);
			moveAwayState = new MoveAwayState(this);
		}
		#endregion

		#region ThingController Members
		/// <summary>
		/// Handles the <see cref="Thing.HealthChanged"/> event.
		/// </summary>
		protected override void OnHealthChanged() {
			base.OnHealthChanged();
			// Evasion starts only once the hit count reaches the tolerance. With the default of 2,
			// the first hit does nothing and the second hit triggers a retreat.
			if (Host.HitCount >= HitCountToleranceBeforeEvasion) {
				// Hit animations stay suppressed while retreating so the move is not interrupted.
				// IdleState.OnEnter turns them back on.
				Host.IgnoreHitAnimation = true;
				// The count is reset so the next evasion needs a new series of hits.
				Host.HitCount = 0;
				// A low health ratio means a full escape, otherwise a short step back. With the
				// default of 0.3, a character at 30% health or less escapes.
				if (Host.HealthRatio <= EscapeHealthRatio)
					ChangeState(escapeState);
				else
					ChangeState(moveAwayState);
			}
		}

		/// <summary>
		/// Handles the <see cref="ThingController.Start"/> event.
		/// </summary>
		protected override void OnStart() {
			base.OnStart();
			// The weapon is equipped before idling so the ranged-attack check in IdleState can
			// pass.
			Host.EquipWeapon();
			ChangeState(idleState);
		}
		#endregion

		#region Nested Types
		/// <summary>
		/// Represents an attack state.
		/// </summary>
		private sealed class AttackState : ThingControllerState<RangedWeaponCombatController> {
			#region Fields
			private int attackCooldown;
			private int attackCount;
			private int exitCooldown;
			#endregion

			#region Initialization
			/// <summary>
			/// Initializes a new instance of the <see cref="AttackState"/> class.
			/// </summary>
			/// <param name="controller">The controller.</param>
			public AttackState(RangedWeaponCombatController controller) : base(controller) {
			}
			#endregion

			#region ICondition Members
			/// <summary>
			/// Handles the <see cref="IObject.Enter"/> event.
			/// </summary>
			protected override void OnEnter() {
				// The character stops before shooting so it fires from a fixed spot.
				Host.StopMoving();
				// AttackCooldown is applied only here, as a delay before the first shot. Later
				// shots in the same burst wait only for UseItem to succeed.
				attackCooldown = Controller.AttackCooldown;
				// The burst size is drawn once per entry. With the default range of 1, the burst
				// is one shot.
				attackCount = Controller.AttackRate.Random();
				// Once the burst is spent, the state waits 1000 ms before returning to idle.
				exitCooldown = 1000;
			}

			/// <summary>
			/// Handles the <see cref="IObject.Update"/> event.
			/// </summary>
			/// <param name="gameTime">The time passed since last update.</param>
			protected override void OnUpdate(GameTime gameTime) {
				// The three branches run in order: the first-shot delay, then the shots, then the
				// exit wait. The exit timer only starts after the last shot.
				if (attackCooldown > 0)
					attackCooldown -= gameTime.ElapsedGameTime.Milliseconds;
				else if (attackCount > 0) {
					// A shot that cannot be taken is retried on a later update. It does not use up
					// the burst.
					if (Host.CanMove) {
						Host.FaceToEnemy();
						if (Host.UseItem()) {
							attackCount--;
							return;
						}
					}
				} else
					exitCooldown -= gameTime.ElapsedGameTime.Milliseconds;
			}

			/// <summary>
			/// Transitions to the next state.
			/// </summary>
			/// <returns>The next state.</returns>
			public override IThingControllerState ShouldTransitionTo() {
				// The exit timer reaches zero only after every shot has been fired.
				if (exitCooldown <= 0)
					return Controller.idleState;
				return null;
			}
			#endregion
		}

		/// <summary>
		/// Represents an idle state.
		/// </summary>
		private sealed class IdleState : ThingControllerState<RangedWeaponCombatController> {
			private int restartCooldown;

			#region Initialization
			/// <summary>
			/// Initializes a new instance of the <see cref="IdleState"/> class.
			/// </summary>
			/// <param name="controller">The controller.</param>
			public IdleState(RangedWeaponCombatController controller) : base(controller) {
			}
			#endregion

			#region Methods
			private void Approach() {
				// The character picks a new approach point every 2000 ms while idle. This keeps it
				// moving if it never gets a chance to shoot.
				restartCooldown = 2000;
				// A null destination means no usable position was found. The character stays where
				// it is until the next retry.
				Vector2? destination = Controller.GetRangedAttackPosition(Controller.ApproachDistanceRange.Random());
				if (destination != null)
					Host.MoveWithinWalkArea(destination.Value, Host.FaceToEnemy);
			}
			#endregion

			#region ICondition Members
			/// <summary>
			/// Handles the <see cref="IObject.Enter"/> event.
			/// </summary>
			protected override void OnEnter() {
				Approach();
				// Hit animations are restored here after any evasion turned them off.
				Host.IgnoreHitAnimation = false;
			}

			/// <summary>
			/// Handles the <see cref="IObject.Update"/> event.
			/// </summary>
			/// <param name="gameTime">The time passed since last update.</param>
			protected override void OnUpdate(GameTime gameTime) {
				base.OnUpdate(gameTime);
				if (restartCooldown > 0) {
					restartCooldown -= gameTime.ElapsedGameTime.Milliseconds;
					// The next approach is triggered exactly when the timer crosses zero. Approach
					// then sets it back to 2000.
					if (restartCooldown <= 0)
						Approach();
				}
			}

			/// <summary>
			/// Transitions to the next state.
			/// </summary>
			/// <returns>The next state.</returns>
			public override IThingControllerState ShouldTransitionTo() {
				// Shooting takes priority over approaching as soon as an attack is possible.
				if (Host.CanPerformRangedAttack)
					return Controller.attackState;
				return null;
			}
			#endregion
		}

		/// <summary>
		/// Represents an escape state.
		/// </summary>
		private sealed class EscapeState : ThingControllerState<RangedWeaponCombatController> {
			#region Fields
			/// <summary>
			/// This flag makes sure the escape order is issued only once per entry.
			/// </summary>
			private bool isEscaping;
			#endregion

			#region Initialization
			/// <summary>
			/// Initializes a new instance of the <see cref="EscapeState"/> class.
			/// </summary>
			/// <param name="controller">The controller.</param>
			public EscapeState(RangedWeaponCombatController controller) : base(controller) {
			}
			#endregion

			#region Methods
			/// <summary>
			/// Handles the <see cref="IObject.Enter"/> event.
			/// </summary>
			protected override void OnEnter() {
				base.OnEnter();
				isEscaping = false;
			}

			/// <summary>
			/// Transitions to the next state.
			/// </summary>
			/// <returns>The next state.</returns>
			public override IThingControllerState ShouldTransitionTo() {
				if (!isEscaping) {
					// If the character cannot move yet, for example during a hit reaction, the
					// order is retried on a later check.
					if (Host.CanMove) {
						Controller.EscapeFromEnemy(Controller.EscapeRange);
						isEscaping = true;
					}
				} else if (isEscaping && !Host.IsMoving)
					return Controller.idleState;
				return null;
			}
			#endregion
		}

		/// <summary>
		/// Represents a move away state.
		/// </summary>
		private sealed class MoveAwayState : ThingControllerState<RangedWeaponCombatController> {
			#region Fields
			private bool isMovingAway;
			#endregion

			#region Initialization
			/// <summary>
			/// Initializes a new instance of the <see cref="MoveAwayState"/> class.
			/// </summary>
			/// <param name="controller">The controller.</param>
			public MoveAwayState(RangedWeaponCombatController controller) : base(controller) {
			}
			#endregion

			#region Methods
			/// <summary>
			/// Handles the <see cref="IObject.Enter"/> event.
			/// </summary>
			protected override void OnEnter() {
				base.OnEnter();
				isMovingAway = false;
			}

			/// <summary>
			/// Transitions to the next state.
			/// </summary>
			/// <returns>The next state.</returns>
			public override IThingControllerState ShouldTransitionTo() {
				// This mirrors EscapeState but uses the shorter MoveAwayRange.
				if (!isMovingAway) {
					if (Host.CanMove) {
						Controller.MoveAwayFromEnemy(Controller.MoveAwayRange);
						isMovingAway = true;
					}
				} else if (isMovingAway && !Host.IsMoving)
					return Controller.idleState;
				return null;
			}
			#endregion
		}
		#endregion
	}
}
