using Microsoft.Xna.Framework;
using System;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
    /// <summary>
    /// Represents parasitic worm.
    /// </summary>
    [TinyEntity]
    public sealed class Worm : Thing25D
    {
        // ------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="Worm"/> class.
        /// </summary>
        /// <param name="name">The thing's name.</param>
        public Worm(String name) : base(name)
        {
            this.Atlas = NWGame.CharactersAtlas;
            this.IgnoreObstacles = false;
            this.IgnoreWalkArea = false;
            this.Speed = 5;

            // Stand
            var standAnimation = this.Animations.Add("Stand");
            standAnimation.Frames.Add("Stand01", 150);
            standAnimation.Frames.Add("Stand02", 1000);
            standAnimation.Frames.Add("Stand01", 150);
            standAnimation.Frames.Add("Stand02", 2000);

            // Move
            var jumpAnimation = this.Animations.Add("Move");
            // The move animation plays three frames of 300 ms each from the "Move" sequence.
            jumpAnimation.Frames.AddSequence("Move", 300, 1, 3, "00");
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Moves towards a random location around the character.
        /// </summary>
        private void RandomMove()
        {
            // Worms placed without a walk area stay still instead of picking a target.
            if (this.Location?.WalkArea == null)
            {
                return;
            }

            var position = this.WalkArea.RandomWalkablePoint(this);
            // The target keeps almost the same height (within 5 pixels), so the worm crawls mostly
            // sideways.
            position.Y = this.PositionY + GameHelper.RandomNext(-5, 5);
            this.MoveTo(position);
            this.idleInterval = GameHelper.RandomNext(3000, 8000);
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Called when this game object loads its content.
        /// </summary>
        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            // The worm's sprite grows with the curse; any other curse state keeps the default
            // atlas folder.
            switch (NWGame.Session.CurseState)
            {
                case CurseState.PreEclipse1:
                    this.AtlasFolder = "WormSmall";
                    break;
                case CurseState.PreEclipse2:
                    this.AtlasFolder = "WormMedium";
                    break;
                case CurseState.Eclipse:
                    this.AtlasFolder = "WormLarge";
                    break;
            }

            // The first crawl starts after a random 3 to 8 second wait.
            this.idleInterval = GameHelper.RandomNext(3000, 8000);
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Called when this thing is being moving.
        /// </summary>
        protected override void OnMove()
        {
            base.OnMove();
            this.PlayAnimation(AnimationNames.Move);
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Invoked when the parent of this worm is changed.
        /// </summary>
        protected override void OnParentChanged()
        {
            base.OnParentChanged();

            // Once detached from its host the worm stops leaving at once, which also drops its
            // speed boost.
            if (this.Parent == null)
            {
                this.IsLeavingHost = false;
            }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Called when this thing is stop moving.
        /// </summary>
        protected override void OnStopMoving()
        {
            base.OnStopMoving();
            this.PlayAnimation(AnimationNames.Stand);
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Updates this thing.
        /// </summary>
        /// <param name="gameTime">The <see cref="GameTime"/> object.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            // The position is saved before the base update moves the worm, so the move can be
            // undone below.
            var position = this.Position;
            base.OnUpdate(gameTime);

            if (!this.IsMovingToWaypoint)
            {
                // Once the interval reaches zero it stays there until RandomMove resets it, so a
                // failed move (no walk area) ends wandering.
                if (this.idleInterval > 0)
                {
                    this.idleInterval -= gameTime.ElapsedGameTime.Milliseconds;
                    if (this.idleInterval <= 0)
                    {
                        this.RandomMove();
                    }
                }
            }
            else if (GameHelper.IsBetween(this.CurrentAnimation.CurrentFrameIndex, 1, 2))
            {
                // Hold the position during these frames to produce a crawling motion.
                this.Position = position;
            }

            // Decrement leaving host interval.
            if (this.leavingHostInterval > 0)
            {
                this.leavingHostInterval -= gameTime.ElapsedGameTime.Milliseconds;
            }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Gets or sets a value indicating whether the worm has left the host.
        /// </summary>
        public bool IsLeavingHost
        {
            get { return this.leavingHostInterval > 0; }
            set
            {
                if (value != this.IsLeavingHost)
                {
                    // Leaving the host lasts 3000 ms and then ends by itself; setting it again
                    // while it is active does not restart the timer.
                    this.leavingHostInterval = value ? 3000 : 0;
                }
            }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Gets the speed factor of this worm.
        /// </summary>
        public override float SpeedFactor
        {
            // While leaving the host the worm moves five times faster than its normal speed
            // factor.
            get { return this.IsLeavingHost ? 5f : base.SpeedFactor; }
        }
    
        // Privates
        private int idleInterval;
        private int leavingHostInterval;
    }
}
