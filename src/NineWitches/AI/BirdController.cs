/*
 * Runs a bird through a loop: it stands and wanders, takes off when startled or by chance, waits
 * out of view, then lands at a random walkable point. Each state is built once and reused, so its
 * fields are reset in OnEnter or Restart. Timers count down in milliseconds in OnUpdate, and
 * ShouldTransitionTo names the next state, with null meaning stay. Take-off and landing move the
 * bird only through tweens given to Host.Tweens, so those states end when their tweens do.
 */
using Microsoft.Xna.Framework;
using NineWitches.Characters;

namespace NineWitches.AI
{
    public sealed class BirdController : SylaTo.ThingController<Bird>
    {
        private readonly IdleState idleState;
        private readonly OutState outState;
        private readonly FlyAwayState flyAwayState;
        private readonly FlyDownState flyDownState;

        public BirdController(Bird host) : base(host)
        {
            this.flyAwayState = new FlyAwayState(this);
            this.flyDownState = new FlyDownState(this);
            this.idleState = new IdleState(this);
            this.outState = new OutState(this);
        }

        private static bool IsThreat(DamageableThing thing)
        {
            // Small, tiny and astral things never count as threats; only moving ones do.
            return thing.Size != BodySize.Small && thing.Size != BodySize.Tiny &&
                   thing.Plane != Plane.Astral && (thing.IsMoving || thing.Tweens.IsMoving);
        }

        protected override void OnStart() => ChangeState(this.idleState);

        private sealed class IdleState : SylaTo.ThingController<Bird>.ThingControllerState<BirdController>
        {
            /// <summary>
            /// Set when the bird is startled; it forces a take-off at the next decision, whatever
            /// the dice show.
            /// </summary>
            private bool flyAway;
            private int flyCooldown;

            public IdleState(BirdController controller) : base(controller)
            {
            }

            /// <summary>
            /// Clears the startle flag and draws a new wait of 3000–5000 ms. It runs on entry and
            /// after each decision to stay on the ground.
            /// </summary>
            private void Restart()
            {
                this.flyAway = false;
                this.flyCooldown = TinyEngine.GameHelper.RandomNext(3000, 5000);
            }

            protected override void OnEnter()
            {
                // Turns the walk-area and obstacle checks back on, because FlyAwayState switches
                // them off.
                this.Host.IgnoreWalkArea = false;
                this.Host.IgnoreObstacles = false;
                this.Host.PlayAnimation(AnimationNames.Stand);
                this.Host.IsFlying = false;
                Restart();
            }

            protected override void OnExit()
            {
                this.Host.StopMoving();
            }

            protected override void OnUpdate(GameTime gameTime)
            {
                // A noisy location, or a moving threat within 20 units, zeroes the cooldown so the
                // next transition check takes off at once.
                if (Location.IsNoisy || this.Host.GetNearbyThing<DamageableThing>(20f, (t) => IsThreat(t)) != null)
                {
                    this.flyCooldown = 0;
                    this.flyAway = true;
                }

                if (this.flyCooldown > 0)
                    this.flyCooldown -= gameTime.ElapsedGameTime.Milliseconds;
            }

            public override SylaTo.IThingControllerState ShouldTransitionTo()
            {
                if (this.flyCooldown <= 0)
                {
                    // Takes off on a roll below 3 or when startled. Otherwise it restarts the
                    // wait, and a roll below 7 also starts a random walk, so wandering begins here
                    // and not in OnUpdate.
                    if (TinyEngine.DiceBag.Dice10.Roll() < 3 || this.flyAway)
                        return this.Controller.flyAwayState;
                    else
                    {
                        Restart();
                        if (TinyEngine.DiceBag.Dice10.Roll() < 7)
                            this.Host.MoveRandomlyWithinWalkArea(8, 20);
                    }
                }

                return null;
            }
        }

        private sealed class OutState : SylaTo.ThingController<Bird>.ThingControllerState<BirdController>
        {
            private int remainingTime;

            public OutState(BirdController controller) : base(controller)
            {
            }

            protected override void OnEnter()
            {
                // Sets Y to minus the body height, the same value the take-off tween ends at, and
                // the bird stays there while out.
                this.Host.PositionY = -this.Host.BoundingBox.Height;
                this.remainingTime = TinyEngine.GameHelper.RandomNext(15000, 30000);
            }

            protected override void OnUpdate(GameTime gameTime)
            {
                if (this.remainingTime > 0)
                    this.remainingTime -= gameTime.ElapsedGameTime.Milliseconds;
            }

            public override SylaTo.IThingControllerState ShouldTransitionTo()
            {
                if (this.remainingTime > 0)
                    return null;

                return this.Controller.flyDownState;
            }
        }

        private sealed class FlyAwayState : SylaTo.ThingController<Bird>.ThingControllerState<BirdController>
        {
            private readonly TinyEngine.FloatTween horizontalTween = new TinyEngine.FloatTween();
            private readonly TinyEngine.FloatTween verticalTween = new TinyEngine.FloatTween();

            public FlyAwayState(BirdController controller) : base(controller)
            {
            }

            public override SylaTo.IThingControllerState ShouldTransitionTo()
            {
                // Both tweens share one duration, so they finish together before the bird moves to
                // OutState.
                if (this.horizontalTween.IsRunning || this.verticalTween.IsRunning)
                    return null;

                return this.Controller.outState;
            }

            protected override void OnEnter()
            {
                this.Host.IgnoreWalkArea = true;
                this.Host.IgnoreObstacles = true;
                this.Host.FlyDepth = this.Host.Depth;
                this.Host.IsFlying = true;

                // Picks a horizontal distance of 100–200 and negates it when facing left. For
                // example, PositionX 300 facing left with travel 150 ends at X 150.
                int travel = TinyEngine.GameHelper.RandomNext(100, 200);

                if (this.Host.IsFacingLeft)
                    travel *= -1;

                int duration = TinyEngine.GameHelper.RandomNext(1300, 1800);
                // The climb eases in while the horizontal motion stays linear, which curves the
                // path up to minus the body height.
                this.verticalTween.Start(TinyEngine.TweenStyle.QuadraticEaseIn, this.Host.PositionY, -this.Host.BoundingBox.Height, duration);
                this.horizontalTween.Start(TinyEngine.TweenStyle.Linear, this.Host.PositionX, this.Host.PositionX + travel, duration);
                this.Host.Tweens.PositionXTween = this.horizontalTween;
                this.Host.Tweens.PositionYTween = this.verticalTween;
                this.Host.PlaySoundCue(SoundCueName.Flapping);
                this.Host.PlayAnimation("Fly");
            }
        }

        private sealed class FlyDownState : SylaTo.ThingController<Bird>.ThingControllerState<BirdController>
        {
            private readonly TinyEngine.Vector2Tween positionTween = new TinyEngine.Vector2Tween();

            public FlyDownState(BirdController controller) : base(controller)
            {
            }

            protected override void OnEnter()
            {
                // Without a walk area no landing point can be chosen, so nothing is set up and
                // only the exit check below applies.
                if (this.Host.WalkArea == null)
                    return;

                Vector2 position = this.Host.WalkArea.RandomWalkablePoint(this.Host);

                this.Host.IsFlying = true;
                this.Host.FlyDepth = position.Y;
                // The descent starts up to 150 units to either side of the landing X, at the Y
                // that OutState left.
                this.Host.PositionX = position.X + TinyEngine.GameHelper.RandomNext(-150, 150);

                this.positionTween.Start(TinyEngine.TweenStyle.Linear, this.Host.Position, position,
                    TinyEngine.GameHelper.RandomNext(1000, 1500));

                this.Host.Tweens.PositionTween = this.positionTween;

                // Example: landing X 200 with an offset of -100 starts at X 100, which is lower,
                // so the bird faces right.
                if (this.Host.PositionX < position.X)
                    this.Host.FaceRight();
                else
                    this.Host.FaceLeft();

                this.Host.PlaySoundCue(SoundCueName.Flapping);
                this.Host.PlayAnimation("Fly");
            }

            public override SylaTo.IThingControllerState ShouldTransitionTo()
            {
                // A null PositionTween is read as the end of the landing and sends the bird back
                // to IdleState.
                if (this.Controller.Host.Tweens.PositionTween == null)
                    return this.Controller.idleState;

                return null;
            }
        }
    }
}
