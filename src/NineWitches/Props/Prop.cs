using Microsoft.Xna.Framework;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Props
{
    /// <summary>
    /// Base class for a prop.
    /// </summary>
    [TinyEntity]
    public class Prop : DamageableThing
    {
        #region Fields

        private FloatTween shakeTween;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Prop"/> class.
        /// </summary>
        /// <param name="name">The name of the thing.</param>
        public Prop(string name) : base(name)
        {
            this.BloodKind = BloodKind.None;
            // Props bleed nothing and are marked as cannon fodder.
            this.IsCannonFodder = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the thing shakes on hit.
        /// </summary>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public bool ShakeOnHit { get; set; } = true;

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the thing can shake on hit.
        /// </summary>
        protected virtual bool CanShake => true;

        /// <summary>
        /// Gets the shake vertical offset.
        /// </summary>
        protected float ShakeVerticalOffset
        {
            get
            {
                if (this.shakeTween != null && this.shakeTween.IsRunning)
                {
                    return this.shakeTween.CurrentValue;
                }

                return 0;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the thing is being drawn.
        /// </summary>
        /// <param name="gameTime">A time value for this frame.</param>
        protected override void OnDraw(GameTime gameTime)
        {
            // Position is offset only for the draw call and restored at once, so logic and
            // collision never see the shake.
            if (this.shakeTween != null && this.shakeTween.State == RunningState.Running)
            {
                this.PositionY += this.shakeTween.CurrentValue;
                base.OnDraw(gameTime);
                this.PositionY -= this.shakeTween.CurrentValue;
            }
            else
            {
                base.OnDraw(gameTime);
            }
        }

        /// <summary>
        /// Called when the receiver gets hit.
        /// </summary>
        /// <param name="damageStats">The damage stats of the hit.</param>
        protected override void OnGetHit(DamageStats damageStats)
        {
            base.OnGetHit(damageStats);
            this.Shake();
        }

        /// <summary>
        /// Called when the entity should be updated.
        /// </summary>
        /// <param name="gameTime">A time value for this frame.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            this.shakeTween?.Update(gameTime);
        }

        /// <summary>
        /// Gets a value indicating whether the thing can be hit.
        /// </summary>
        public override bool CanBeHit
        {
            get
            {
                // A non-solid prop cannot be hit again until its shake finishes, which limits
                // repeat hits; solid props are always hittable.
                return base.CanBeHit && (this.IsSolidMaterial || this.shakeTween == null || !this.shakeTween.IsRunning);
            }
        }

        /// <summary>
        /// Shakes the prop.
        /// </summary>
        [TinyMethod(CodingContext.Execution)]
        public virtual void Shake()
        {
            if (!this.CanShake || !this.ShakeOnHit)
            {
                return;
            }

            if (this.shakeTween == null)
            {
                this.shakeTween = new FloatTween();
            }

            // A shake in progress is not restarted, so rapid hits do not extend it.
            if (!this.shakeTween.IsRunning)
            {
                // Bounces up to 0.5 pixel over 66 ms, three times.
                this.shakeTween.Start(TweenStyle.Linear, 0, 0.5f, 66, 3);
            }
        }

        #endregion
    }
}
