using System;
using Microsoft.Xna.Framework;
using SylaTo;
using TinyEngine;

namespace NineWitches.AI.Controllers {
	/// <summary>
	/// Represents a controller designed for regular troop combat with a character.
	/// </summary>
	public sealed class RegularTroopCombatController : CombatController<Character> {

		#region Fields
		private readonly ApproachState approachState;
		private readonly AttackState attackState;
		private readonly InitialApproachState initialApproachState;
		private readonly MoveAwayState moveAwayState;
		#endregion

		#region Initialization
		/// <summary>
		/// Initializes a new instance of the <see cref="RegularTroopCombatController"/> class.
		/// </summary>
		/// <param name="host">The controlled character.</param>
		public RegularTroopCombatController(Character host) : base(host) {
			approachState = new ApproachState(this);
			attackState = new AttackState(this);
			initialApproachState = new InitialApproachState(this);
			moveAwayState = new MoveAwayState(this);
		}
		#endregion

		#region ThingController Members
		/// <summary>
		/// Handles the <see cref="Thing.HealthChanged"/> event.
		/// </summary>
		protected override void OnHealthChanged() {
			base.OnHealthChanged();
			// Integer division rounds down. A maximum of 7 gives a threshold of 3. Every health
			// change at or below that threshold re-enters MoveAwayState.
			if (Host.Health <= Host.MaximumHealth / 2)
				ChangeState(moveAwayState);
		}

		/// <summary>
		/// Handles the <see cref="ThingController.Start"/> event.
		/// </summary>
		protected override void OnStart() {
			base.OnStart();
			// The weapon is equipped before the first approach so attacks are possible on arrival.
			Host.EquipWeapon();
			ChangeState(initialApproachState);
		}
		#endregion

		#region Properties
		public Int32Range AttackRate {
			get {
				return attackState.AttackRate;
			}
			set {
				attackState.AttackRate = value;
			}
		}
		#endregion

		#region Nested Types
		/// <summary>
		/// Represents a state when the character approaches the player.
		/// </summary>
		private sealed class ApproachState : ThingControllerState<RegularTroopCombatController> {
			#region Fields
			private int restartCooldown;
			#endregion

			#region Properties
			/// <summary>
			/// Distance from the enemy to pick a target point from, in the same units as positions.
			/// </summary>
			public Int32Range ApproachRange { get; set; } = new Int32Range(50, 120);
			#endregion

			#region Initialization
			/// <summary>
			/// Initializes a new instance of the <see cref="ApproachState"/> class.
			/// </summary>
			/// <param name="controller">The controller.</param>
			public ApproachState(RegularTroopCombatController controller) : base(controller) {
			}
			#endregion

			#region Methods
			private void Approach() {
				restartCooldown = 2000;
				// The target point is random around the enemy rather than on a straight line
				// toward it.
				var destination = GameHelper.Random(Host.Enemy.Position, ApproachRange);
				Host.MoveWithinWalkArea(destination);
			}
			#endregion

			#region ICondition Members
			/// <summary>
			/// Handles the <see cref="IObject.Enter"/> event.
			/// </summary>
			protected override void OnEnter() {
				Approach();
			}

			/// <summary>
			/// Handles the <see cref="IObject.Update"/> event.
			/// </summary>
			/// <param name="gameTime">The time passed since last update.</param>
			protected override void OnUpdate(GameTime gameTime) {
				base.OnUpdate(gameTime);
				// The retry timer runs only while the character is standing still. A 2000 ms reset
				// therefore means 2000 ms of standing, not of walking.
				if (restartCooldown > 0 && !Host.IsMoving)
					restartCooldown -= gameTime.ElapsedGameTime.Milliseconds;
			}

			/// <summary>
			/// Transitions to the next state.
			/// </summary>
			/// <returns>The next state.</returns>
			public override IThingControllerState ShouldTransitionTo() {
				if (Host.CanPerformRangedAttack)
					return Controller.attackState;
				else if (!Host.IsMoving && restartCooldown <= 0)
					Approach();
				return null;
			}
			#endregion
		}

		/// <summary>
		/// Represents a state when the character attacks the player.
		/// </summary>
		private sealed class AttackState : ThingControllerState<RegularTroopCombatController> {
			#region Fields
			private int attackCooldown;
			private int attackCount;
			private int exitCooldown;
			#endregion

			#region Properties
			/// <summary>
			/// Only Maximum is read. With the default range of 1, each burst is one shot.
			/// </summary>
			public Int32Range AttackRate = new Int32Range(1);
			public int MaximumDuration { get; set; } = 2000;
			#endregion

			#region Initialization
			/// <summary>
			/// Initializes a new instance of the <see cref="AttackState"/> class.
			/// </summary>
			/// <param name="controller">The controller.</param>
			public AttackState(RegularTroopCombatController controller) : base(controller) {
			}
			#endregion

			#region ICondition Members
			/// <summary>
			/// Handles the <see cref="IObject.Enter"/> event.
			/// </summary>
			protected override void OnEnter() {
				// A 300 ms delay before the first shot. It is not reapplied between shots.
				attackCooldown = 300;
				exitCooldown = MaximumDuration;
				// The counter starts at zero on each entry. The exit check below relies on that.
				attackCount = 0;
				Host.StopMoving();
				Controller.Host.FaceToEnemy();
			}

			/// <summary>
			/// Handles the <see cref="IObject.Update"/> event.
			/// </summary>
			/// <param name="gameTime">The time passed since last update.</param>
			protected override void OnUpdate(GameTime gameTime) {
				if (attackCooldown > 0)
					attackCooldown -= gameTime.ElapsedGameTime.Milliseconds;
				// Shots continue while the burst is not full and an attack is still possible.
				if (attackCooldown <= 0 && attackCount < Controller.attackState.AttackRate.Maximum && Host.CanPerformRangedAttack) {
					Controller.Host.FaceToEnemy();
					if (Host.UseItem())
						attackCount++;
				}
				if (exitCooldown > 0)
					exitCooldown -= gameTime.ElapsedGameTime.Milliseconds;
			}

			/// <summary>
			/// Transitions to the next state.
			/// </summary>
			/// <returns>The next state.</returns>
			public override IThingControllerState ShouldTransitionTo() {
				// An enemy within 20 units makes the character back off before anything else.
				if (GameHelper.IsBetween(Host.EnemyDistance, 0, 20))
					return Controller.moveAwayState;
				else if (!Host.IsUsingItem && (exitCooldown <= 0 || attackCount >= AttackRate.Maximum))
					return Controller.approachState;
				return null;
			}
			#endregion
		}

		/// <summary>
		/// Represents a state when the character makes the initial approach.
		/// </summary>
		private sealed class InitialApproachState : ThingControllerState<RegularTroopCombatController> {
			#region Initialization
			/// <summary>
			/// Initializes a new instance of the <see cref="InitialApproachState"/> class.
			/// </summary>
			/// <param name="controller">The controller.</param>
			public InitialApproachState(RegularTroopCombatController controller) : base(controller) {
			}
			#endregion

			#region ICondition Members
			/// <summary>
			/// Handles the <see cref="IObject.Enter"/> event.
			/// </summary>
			protected override void OnEnter() {
				// The first approach stops 80 to 120 units from the enemy.
				var destination = GameHelper.Random(Host.Enemy.Position, 80, 120);
				Host.MoveWithinWalkArea(destination);
			}

			/// <summary>
			/// Transitions to the next state.
			/// </summary>
			/// <returns>The next state.</returns>
			public override IThingControllerState ShouldTransitionTo() {
				if (Host.CanPerformRangedAttack)
					return Controller.attackState;
				else if (!Host.IsMoving)
					return Controller.approachState;
				return null;
			}
			#endregion
		}

		/// <summary>
		/// Represents a state when the character moves away from the player.
		/// </summary>
		private sealed class MoveAwayState : ThingControllerState<RegularTroopCombatController> {
			#region Fields
			private bool waitHit;
			#endregion

			#region Initialization
			/// <summary>
			/// Initializes a new instance of the <see cref="MoveAwayState"/> class.
			/// </summary>
			/// <param name="controller">The controller.</param>
			public MoveAwayState(RegularTroopCombatController controller) : base(controller) {
			}
			#endregion

			#region ICondition Members
			/// <summary>
			/// Handles the <see cref="IObject.Enter"/> event.
			/// </summary>
			protected override void OnEnter() {
				// The retreat waits until the current hit reaction ends.
				waitHit = true;
			}

			/// <summary>
			/// Transitions to the next state.
			/// </summary>
			/// <returns>The next state.</returns>
			public override IThingControllerState ShouldTransitionTo() {
				if (waitHit) {
					if (!Host.IsBeingHit) {
						waitHit = false;
						// The retreat is ordered once. After that the state waits for movement to
						// stop.
						Controller.MoveAwayFromEnemy(100, 150);
					}
				} else if (!Host.IsMoving && !Host.IsBeingHit)
					return Controller.approachState;
				return base.ShouldTransitionTo();
			}
			#endregion
		}
		#endregion
	}
}
