/*
 * Runs a chicken through five reusable states that each state's ShouldTransitionTo picks between,
 * where returning null keeps the current state. Idle waits two to four seconds, then walks to
 * nearby bird seed or wanders off; walking to seed leads to eating, and wandering sometimes
 * cackles. A nearby threat or a noisy location sends the chicken fleeing, and it settles back to
 * idle once it stops moving. OnStart takes a snapshot of all bird seed in the session, which every
 * later seed lookup scans, and then enters idle.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using NineWitches.Props;

using SylaTo;

using TinyEngine;

namespace NineWitches.AI.Controllers
{
	public sealed class ChickenController : ThingController<Chicken>
	{
		/// <summary>
		/// Pecks at the seed found on entry for five seconds, then sends the chicken wandering
		/// again.
		/// </summary>
		private sealed class EatState : ThingControllerState<ChickenController>
		{
			/// <summary>
			/// Kept from OnEnter so the same seed can be unparented when eating ends.
			/// </summary>
			private BirdSeed birdSeed;
			private int waitInterval;

			public EatState(ChickenController controller) : base(controller)
			{
			}

			protected override void OnEnter()
			{
				birdSeed = Controller.GetNearbyBirdSeed();
				Host.FaceTo(birdSeed);
				birdSeed.Vanish();
				Host.PlayAnimation("Eat");
				// Eating time in milliseconds, counted down by OnUpdate.
				waitInterval = 5000;
			}

			protected override void OnUpdate(GameTime gameTime)
			{
				if (waitInterval > 0)
				{
					waitInterval -= gameTime.ElapsedGameTime.Milliseconds;
				}
			}

			public override bool AllowInteractions => true;

			public override IThingControllerState ShouldTransitionTo()
			{
				// While the session is awaiting, every transition is held, including escape.
				if (NWGame.Session.IsAwaiting)
				{
					return null;
				}
				// Escaping while eating needs the avatar and the chicken to face each other as
				// well as a threat, unlike the idle and move states.
				if (Host.IsThreatNearby && Thing.AreFacingEachOther(NWGame.Session.Avatar, Host))
				{
					return Controller.escapeState;
				}
				if (waitInterval <= 0)
				{
					// Only this path unparents the seed; the escape path above leaves it as it is.
					birdSeed.Unparent();
					return Controller.moveState;
				}
				return null;
			}
		}

		private sealed class EscapeState : ThingControllerState<ChickenController>
		{
			/// <summary>
			/// Range for the random flee offset; MinEscapeDistance and MaxEscapeDistance are also
			/// the radii for the random fallback move.
			/// </summary>
			private const int MinEscapeDistance = 60;
			private const int MaxEscapeDistance = 100;

			public EscapeState(ChickenController controller) : base(controller)
			{
			}

			protected override void OnEnter()
			{
				Host.AllowFastSpeed = true;
				Vector2 destination;
				var avatar = NWGame.Session.Avatar;
				// Flees away from the avatar on each axis with X drawn from 60 to 100 and Y half
				// of a second draw. Example: avatar (200,100), chicken (150,120), draws 80 and 70
				// give offset (-80,+35) and destination (70,155).
				if (avatar != null && Host.DistanceTo(avatar) > 8)
				{
					var randomDistance = GameHelper.RandomNext(MinEscapeDistance, MaxEscapeDistance);
					var yDistance = GameHelper.RandomNext(MinEscapeDistance, MaxEscapeDistance) / 2;
					destination.X = avatar.PositionX > Host.PositionX ? -randomDistance : randomDistance;
					destination.Y = avatar.PositionY > Host.PositionY ? -yDistance : yDistance;
					destination += Host.Position;
					if (Host.WalkArea != null)
					{
						// A target under 10 units away or outside the walk polygon is replaced by
						// a random walkable point.
						if (Host.DistanceTo(destination) < 10 || !Host.WalkArea.Polygon.Contains(destination))
						{
							destination = Host.WalkArea.RandomWalkablePoint(Host);
						}
					}
					Host.MoveTo(destination);
				}
				else
				{
					// With no avatar, or one within 8 units, there is no clear direction to run,
					// so a random move is used.
					Host.MoveRandomlyWithinWalkArea(MinEscapeDistance, MaxEscapeDistance);
				}
				Host.PlaySoundCue(SoundCueName.Flapping);
				if (DiceBag.Dice10.Roll() < 5)
				{
					Host.PlaySoundCue(SoundCueName.Chicken);
				}
			}

			protected override void OnExit()
			{
				base.OnExit();
				// Fast speed is only for fleeing and is turned off on any way out of this state.
				Host.AllowFastSpeed = false;
			}

			public override IThingControllerState ShouldTransitionTo()
			{
				if (!Host.IsMoving)
				{
					return Controller.idleState;
				}
				return null;
			}
		}

		private sealed class IdleState : ThingControllerState<ChickenController>
		{
			private int waitInterval;

			public IdleState(ChickenController controller) : base(controller)
			{
			}

			protected override void OnEnter()
			{
				waitInterval = GameHelper.RandomNext(2000, 4000);
			}

			protected override void OnUpdate(GameTime gameTime)
			{
				if (waitInterval > 0)
				{
					waitInterval -= gameTime.ElapsedGameTime.Milliseconds;
				}
			}

			public override IThingControllerState ShouldTransitionTo()
			{
				// Checked before the timer, so the chicken flees at once rather than after its
				// wait.
				if (Host.IsThreatNearby || Location.IsNoisy)
				{
					return Controller.escapeState;
				}
				if (waitInterval <= 0)
				{
					// The same lookup runs again when MoveToBirdSeedState enters, so the seed it
					// finds there is the one it walks to.
					if (Controller.GetNearbyBirdSeed() != null)
					{
						return Controller.moveToBirdSeedState;
					}
					return Controller.moveState;
				}
				return null;
			}
		}

		private sealed class MoveState : ThingControllerState<ChickenController>
		{
			public MoveState(ChickenController controller) : base(controller)
			{
			}

			protected override void OnEnter()
			{
				Host.MoveRandomlyWithinWalkArea(30, 60);
				// A missing chicken passes the roll against 8 instead of 2, so it cackles more
				// often, which shakes the host and shows a caption for 2500 ms.
				var threshold = Host.IsMissing ? 8 : 2;
				if (DiceBag.Dice10.Roll() < threshold)
				{
					Host.Vibrate(150, 0.3f);
					Host.PlaySoundCue(SoundCueName.Chicken);
					NWGame.Session.HUD.NoiseMessage.Show("SoundCaptions.Cackle", 2500);
				}
			}

			public override IThingControllerState ShouldTransitionTo()
			{
				if (Host.IsThreatNearby)
				{
					return Controller.escapeState;
				}
				if (!Host.IsMoving)
				{
					return Controller.idleState;
				}
				return null;
			}
		}

		private sealed class MoveToBirdSeedState : ThingControllerState<ChickenController>
		{
			public MoveToBirdSeedState(ChickenController controller) : base(controller)
			{
			}

			protected override void OnEnter()
			{
				// Aims at the seed's front approach point, raised 2 units on Y.
				var destination = Host.GetCurrentApproachPosition(Controller.GetNearbyBirdSeed(), ApproachPosition.Front);
				Host.MoveTo(destination + new Vector2(0, -2));
			}

			public override IThingControllerState ShouldTransitionTo()
			{
				if (Controller.GetNearbyBirdSeed() == null)
				{
					// the bird seed disappeared.
					return Controller.idleState;
				}
				if (!Host.IsMoving)
				{
					// Arriving (no longer moving) starts eating; EatState looks the seed up again
					// on entry.
					return Controller.eatState;
				}
				return null;
			}
		}
		/// <summary>
		/// Filled only in OnStart; GetNearbyBirdSeed reads it, so that method can only run after
		/// the controller has started.
		/// </summary>
		private BirdSeed[] birdSeeds;

		private readonly EatState eatState;
		private readonly EscapeState escapeState;
		private readonly IdleState idleState;
		private readonly MoveState moveState;
		private readonly MoveToBirdSeedState moveToBirdSeedState;

		public ChickenController(Chicken owner) : base(owner)
		{
			eatState = new EatState(this);
			escapeState = new EscapeState(this);
			idleState = new IdleState(this);
			moveState = new MoveState(this);
			moveToBirdSeedState = new MoveToBirdSeedState(this);
		}

		/// <summary>
		/// Returns the first seed in snapshot order that is in the room and within 60 units, not
		/// the closest one; null if none.
		/// </summary>
		private BirdSeed GetNearbyBirdSeed()
		{
			for (var i = 0; i < this.birdSeeds.Length; i++)
			{
				if (this.birdSeeds[i].IsInRoom && this.birdSeeds[i].DistanceTo(Host.Position) <= 60)
				{
					return birdSeeds[i];
				}
			}
			return null;
		}

		protected override void OnStart()
		{
			// Taken before ChangeState so IdleState's seed lookup has an array to scan.
			this.birdSeeds = new List<BirdSeed>(NWGame.Session.AllEntities.OfType<BirdSeed>()).ToArray();
			base.OnStart();
			ChangeState(idleState);
		}
	}
}
