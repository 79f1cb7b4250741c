using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Props
{
    /// <summary>
    /// The chicken coop.
    /// </summary>
    [TinyEntity]
    public sealed class ChickenCoop : InteractiveThing
    {
        #region Constants

        /// <summary>
        /// Coop animations only go up to this count.
        /// </summary>
        private const int Capacity = 4;

        #endregion

        #region Fields

        private int chickenCount;
        private int soundInterval;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ChickenCoop"/> class.
        /// </summary>
        /// <param name="name">The name of the thing.</param>
        public ChickenCoop(string name) : base(name)
        {
            this.DepthOffset = -2;
            this.InteractionFrameArea = new Rectangle(14, 10, 38, 30);
            this.Animations.Add("0").Frames.Add("ChickenCoopEmpty", 1000);
            // Each count plays its own frame sequence; these are looped frame sets at the given
            // frame durations.
            this.Animations.Add("1").Frames.AddSequence("ChickenCoopOne", 1000, 1, 2, "00");
            this.Animations.Add("2").Frames.AddSequence("ChickenCoopTwo", 500, 1, 3, "00");
            this.Animations.Add("3").Frames.AddSequence("ChickenCoopThree", 500, 1, 3, "00");
            this.Animations.Add("4").Frames.AddSequence("ChickenCoopFour", 800, 1, 4, "00");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the number of chickens.
        /// </summary>
        [PersistentProperty]
        [TinyProperty]
        public int ChickenCount
        {
            get => this.chickenCount;
            set
            {
                if (value != this.chickenCount)
                {
                    this.chickenCount = value;
                    // Counts above four reuse the "4" animation; negative counts have no matching
                    // animation name.
                    var animationName = Math.Min(value, 4).ToString(CultureInfo.InvariantCulture);
                    this.PlayAnimation(animationName);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the coop is full.
        /// </summary>
        [TinyProperty]
        public bool IsFull => this.ChickenCount == 4;

        #endregion

        #region Methods

        private void ResetSoundInterval()
        {
            // Next cluck comes after a random 5 to 10 seconds.
            this.soundInterval = GameHelper.RandomNext(5000, 10000);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the content should be loaded.
        /// </summary>
        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            this.ResetSoundInterval();
        }

        /// <summary>
        /// Called when the entity should be updated.
        /// </summary>
        /// <param name="gameTime">A time value for this frame.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            // The timer counts down only while chickens are present; after it reaches zero it is
            // not reset here, so the sound plays once per load.
            if (this.soundInterval > 0 && this.ChickenCount > 0)
            {
                this.soundInterval -= gameTime.ElapsedGameTime.Milliseconds;

                if (this.soundInterval <= 0)
                {
                    this.PlaySoundCue(SoundCueName.Chicken);
                }
            }
        }

        #endregion
    }
}
