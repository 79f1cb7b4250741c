using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Props
{
    /// <summary>
    /// The record player.
    /// </summary>
    [TinyEntity]
    public class RecordPlayer : InteractiveThing
    {
        #region Fields

        private bool hasRecord;
        private bool isPlaying;
        /// <summary>
        /// The record uses the environment atlas, not the player's own atlas.
        /// </summary>
        private readonly AnimatedSprite record = new AnimatedSprite { Atlas = NWGame.EnvironmentAtlas, PivotOrigin = RectanglePoint.Middle };

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordPlayer"/> class.
        /// </summary>
        /// <param name="name">The name of the thing.</param>
        public RecordPlayer(string name) : base(name)
        {
            // Two frames at 200 ms each form the spinning record.
            this.record.Animations.Add("").Frames.AddSequence("Record", 200, 1, 2, "00");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this record player has a record.
        /// </summary>
        [PersistentProperty]
        [TinyProperty]
        public bool HasRecord
        {
            get => this.hasRecord;
            set
            {
                if (value != this.hasRecord)
                {
                    this.hasRecord = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the record is on and playing.
        /// </summary>
        [PersistentProperty]
        [TinyProperty]
        public bool IsPlaying
        {
            get => this.isPlaying;
            set
            {
                if (value != this.isPlaying)
                {
                    this.isPlaying = value;
                    // Invalidate repositions the record and starts or stops its spin.
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the offset position of the record relatively to the thing.
        /// </summary>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public Vector2 RecordOffset { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the thing is being drawn.
        /// </summary>
        /// <param name="gameTime">A time value for this frame.</param>
        protected override void OnDraw(GameTime gameTime)
        {
            base.OnDraw(gameTime);

            if (this.HasRecord)
            {
                this.record.Draw(gameTime);
            }
        }

        /// <summary>
        /// Invalidates the object.
        /// </summary>
        protected override void OnInvalidate()
        {
            base.OnInvalidate();

            // Nothing is placed or animated until the player is in a room.
            if (!this.IsInRoom)
            {
                return;
            }

            this.record.Position = this.BoundingBox.GetPoint(RectanglePoint.LeftTop, this.RecordOffset);

            // Spins only with both a record and playback; starting is skipped if already running
            // so the loop is not restarted.
            if (this.IsPlaying && this.HasRecord)
            {
                if (!this.record.IsPlayingAnimation)
                {
                    this.record.PlayAnimation("", true);
                }
            }
            else
            {
                this.record.StopAnimation();
            }
        }

        /// <summary>
        /// Called when the content should be loaded.
        /// </summary>
        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            this.Invalidate();
        }

        /// <summary>
        /// Called when the current position has changed.
        /// </summary>
        protected override void OnPositionChanged()
        {
            base.OnPositionChanged();
            this.Invalidate();
        }

        /// <summary>
        /// Called when the entity should be updated.
        /// </summary>
        /// <param name="gameTime">A time value for this frame.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            // A missing record is neither drawn nor advanced.
            if (this.HasRecord)
            {
                this.record.Update(gameTime);
            }
        }

        #endregion
    }
}
