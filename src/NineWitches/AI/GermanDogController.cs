/*
 * Makes a dog stand for a random 15–30 seconds and then bark for as long as its bark sound lasts.
 * After barking it returns to standing. Each state is built once and reused, and its timer is
 * reset in OnEnter.
 */
using Microsoft.Xna.Framework;
using NineWitches.Characters;
using SylaTo;
using TinyEngine;

namespace NineWitches.AI
{
    public sealed class GermanDogController : ThingController<GermanDog>
    {
        private readonly IdleState idleState;
        private readonly BarkState barkState;

        public GermanDogController(GermanDog host) : base(host)
        {
            this.idleState = new IdleState(this);
            this.barkState = new BarkState(this);
        }

        protected override void OnStart() => ChangeState(this.idleState);

        private sealed class IdleState : ThingControllerState<GermanDogController>
        {
            private int changeStateInterval;

            public IdleState(GermanDogController controller) : base(controller)
            {
            }

            protected override void OnEnter()
            {
                this.Host.PlayAnimation(AnimationNames.Stand);
                // The wait is drawn again on every entry. Example: 20000 ms at 16 ms per frame is
                // about 1250 updates.
                this.changeStateInterval = GameHelper.RandomNext(15000, 30000);
            }

            protected override void OnExit()
            {
                this.Host.StopMoving();
            }

            protected override void OnUpdate(GameTime gameTime)
            {
                if (this.changeStateInterval > 0)
                    this.changeStateInterval -= gameTime.ElapsedGameTime.Milliseconds;
            }

            public override IThingControllerState ShouldTransitionTo()
            {
                if (this.changeStateInterval <= 0)
                    return this.Controller.barkState;

                return null;
            }
        }

        private sealed class BarkState : ThingControllerState<GermanDogController>
        {
            private int duration;
            private SoundCueInstance soundInstance;

            public BarkState(GermanDogController controller) : base(controller)
            {
            }

            protected override void OnEnter()
            {
                this.soundInstance = this.Host.PlaySoundCue(SoundCueName.GermanDogBark);
                // If no sound instance is returned, the duration is 0, no bark animation plays,
                // and the next check goes straight back to idle.
                this.duration = this.soundInstance == null ? 0 : this.soundInstance.Duration;

                if (this.duration > 0)
                    this.Host.PlayAnimation(AnimationNames.Bark);
            }

            protected override void OnExit()
            {
                // Dropped so the null check in ShouldTransitionTo starts fresh on the next bark.
                this.soundInstance = null;
            }

            protected override void OnUpdate(GameTime gameTime)
            {
                if (this.duration > 0)
                    this.duration -= gameTime.ElapsedGameTime.Milliseconds;
            }

            public override IThingControllerState ShouldTransitionTo()
            {
                // Keeps barking only while a sound exists and its time has not run out. IdleState
                // then plays Stand again.
                if (this.soundInstance != null && this.duration > 0)
                    return null;

                return this.Controller.idleState;
            }
        }
    }
}
