using System;
using Microsoft.Xna.Framework;
using TinyEngine;
using SylaTo;
using SylaTo.Scripting;

namespace NineWitches
{
    /// <summary>
    /// Represents a dog.
    /// </summary>
    [TinyEntity]
    public class Dog : LivingThing
    {
        private const string BiteAnimationName = "Bite";
        private readonly DamageStats damageStats;
        
        #region Public Properties (Tiny Properties)

        /// <summary>
        /// The damage (in hit points) of this dog's bite.
        /// </summary>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public DiceRoll BiteDamage { get; set; } = DiceRoll.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of Dog.
        /// </summary>
        /// <param name="name">The friendly name for this dog.</param>
        public Dog(string name) : base(name)
        {
            // Reused for every bite; only impact type and amount change per hit.
            this.damageStats = new DamageStats(this, melee: true);
            UseTerrainSounds = false;
            Size = BodySize.Small;
            // Speed changes ease in over 500 ms.
            SpeedTweenDuration = 500;
        }

        #endregion

        /// <summary>
        /// Called right when this entity dies.
        /// </summary>
        /// <param name="damageStats">The damage that caused the entity's death.</param>
        protected override void OnDie(DamageStats damageStats)
        {
            base.OnDie(damageStats);
            PlaySoundCue(SoundCueName.BodyFallSmall);
        }

        /// <summary>
        /// Applies the bite on the specified target.
        /// </summary>
        /// <param name="target">The target.</param>
        public bool ApplyBite(DamageableThing target)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            // A miss deals no damage and returns false; a hit uses the bottom corner of the bite
            // box on the facing side.
            if (target.HitTest(BiteBox))
            {
                damageStats.ImpactType = ImpactType.Light;
                damageStats.Amount = BiteDamage.Roll();
                target.GetHit(damageStats, BiteBox.GetPoint((IsFacingRight ? RectanglePoint.RightBottom : RectanglePoint.LeftBottom)));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Bites.
        /// </summary>
        public void Bite()
        {
            PlayAnimation(BiteAnimationName, false);
            // The voice cue depends on IsCreature: the male cue for creatures, the female cue for
            // other dogs.
            PlaySoundCue(IsCreature ? SoundCueName.MaleVoiceLight : SoundCueName.FemaleVoiceLight);
        }

        #region Public Properties (Container Properties)

        /// <summary>
        /// Gets or sets the area during a bite attack.
        /// </summary>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public Rectangle BiteArea { get; set; }
        /// <summary>
        /// Gets a rectangle defining the dog's bite area.
        /// </summary>
        public RectangleF BiteBox
        {
            get { return GetRelativeBox(BiteArea); }
        }
        /// <summary>
        /// Returns true if this dog is currently biting; otherwise, false.
        /// </summary>
        public bool IsBiting
        {
            // True only while the bite animation is still playing.
            get { return CurrentAnimation?.Name == BiteAnimationName && IsPlayingAnimation; }
        }

        #endregion
    }
}
