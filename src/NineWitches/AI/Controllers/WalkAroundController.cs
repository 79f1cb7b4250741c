/*
 * Moves a Thing25D in a loop of waiting and walking, run as two states that the controller owns.
 * OnStart enters the move state once if the constructor flag asked for it, otherwise the idle
 * state. Idle waits a random interval in milliseconds drawn from IdleDuration, then switches to
 * move, which sends the host to one target and returns to idle when the host stops moving.
 */
using System;
using Microsoft.Xna.Framework;
using SylaTo;
using TinyEngine;

namespace NineWitches.AI.Controllers {
	public sealed class WalkAroundController : ThingController<Thing25D> {
		#region Fields
		private readonly IdleState idleState;
		/// <summary>
		/// Cleared on the first start, so only that start can begin by moving.
		/// </summary>
		private bool moveImmediatly;
		private readonly MoveState moveState;
		#endregion

		#region Properties
		public Int32Range IdleDuration {
			get;
			private set;
		}

		public Route Route {
			get;
			private set;
		}
		#endregion

		#region Initialization
		public WalkAroundController(Thing25D owner, Route route, Int32Range idleDuration, bool moveImmediatly) : base(owner) {
			Route = route;
			IdleDuration = idleDuration;
			this.moveImmediatly = moveImmediatly;
			idleState = new IdleState(this);
			moveState = new MoveState(this);
		}
		#endregion

		#region ThingController Members
		protected override void OnStart() {
			base.OnStart();
			if (moveImmediatly) {
				moveImmediatly = false;
				ChangeState(moveState);
			} else
				ChangeState(idleState);
		}
		#endregion

		#region Nested Types
		private sealed class IdleState : ThingControllerState<WalkAroundController> {
			#region Fields
			private int waitInterval;
			#endregion

			#region Initialization
			public IdleState(WalkAroundController controller) : base(controller) {
			}
			#endregion

			#region IThingControllerState Members
			public override bool AllowInteractions {
				get {
					return NWGame.Session.AllowInteractions;
				}
			}

			protected override void OnEnter() {
				waitInterval = Controller.IdleDuration.Random();
			}

			/// <summary>
			/// The countdown pauses while the session's outcome target is this host; in that case a
			/// blank outcome verb ends the wait by zeroing it.
			/// </summary>
			protected override void OnUpdate(GameTime gameTime) {
				if (waitInterval > 0) {
					if (NWGame.Session.OutcomeTarget != Host) {
						waitInterval -= gameTime.ElapsedGameTime.Milliseconds;
						return;
					}
					if (string.IsNullOrWhiteSpace(NWGame.Session.OutcomeVerb))
						waitInterval = 0;
				}
			}

			/// <summary>
			/// Even after the wait is over, the host stays idle while it is the outcome target.
			/// </summary>
			public override IThingControllerState ShouldTransitionTo() {
				if (waitInterval <= 0 && NWGame.Session.OutcomeTarget != Host)
					return Controller.moveState;
				return null;
			}
			#endregion
		}

		private sealed class MoveState : ThingControllerState<WalkAroundController> {
			#region Initialization
			public MoveState(WalkAroundController controller) : base(controller) {
			}
			#endregion

			#region Methods
			/// <summary>
			/// A route takes priority over the walk area; with neither, or with a null waypoint, no
			/// move is issued.
			/// </summary>
			private void Restart() {
				Vector2? nextPosition = null;
				if (Controller.Route != null)
					nextPosition = Controller.Route.GetNextWaypoint(Host.Position);
				else if (Host.WalkArea != null)
					nextPosition = Host.WalkArea.RandomWalkablePoint(Host);
				if (nextPosition != null)
					Host.MoveTo(nextPosition.Value);
			}
			#endregion

			#region IThingControllerState Members
			protected override void OnEnter() {
				Restart();
			}

			public override IThingControllerState ShouldTransitionTo() {
				if (!Host.IsMoving)
					return Controller.idleState;
				return null;
			}
			#endregion
		}
		#endregion
	}
}
