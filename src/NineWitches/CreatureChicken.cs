using System;
using Microsoft.Xna.Framework;
using NineWitches.AI.Controllers;
using TinyEngine;
using SylaTo;
using SylaTo.Scripting;

namespace NineWitches
{
    /// <summary>
    /// Represents a creature chicken.
    /// </summary>
    [TinyEntity]
    public sealed class CreatureChicken : LivingThing
    {
        private CreatureChickenAttackController combatController;
        private const string PeckAnimationName = "Peck";
        private readonly DamageStats damageStats;

        #region Public Properties (Tiny Properties)

        /// <summary>
        /// The damage (in hit points) of this creature's peck.
        /// </summary>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public DiceRoll PeckDamage { get; set; } = DiceRoll.Empty;

        #endregion

        #region Public Properties

        public override bool IsCreature
        {
            get { return true; }
        }
        
        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of CreatureChicken.
        /// </summary>
        /// <param name="name">The friendly name for this creature.</param>
        public CreatureChicken(string name) : base(name)
        {
            Atlas = NWGame.CharactersAtlas;
            AllowFastSpeed = true;
            BloodKind = BloodKind.Creature;
            // One DamageStats object is reused for every peck; only impact type and amount change
            // per hit.
            damageStats = new DamageStats(this, melee: true);
            DeathSound = SoundHelper.GetSoundCue(SoundCueName.CreatureDeath);
            HealthMeterVisibility = HealthMeterVisibility.Hidden;
            HitSound = SoundHelper.GetSoundCue(SoundCueName.CreaturePain);
            Size = BodySize.Small;
            UseTerrainSounds = false;
        }

        #endregion

        protected override void OnBeginCombat()
        {
            if (combatController == null)
            {
                // The controller is created on the first combat and reused after that.
                combatController = new CreatureChickenAttackController(this);
            }
            Controller = combatController;
        }

        /// <summary>
        /// Applies the peck on the specified target.
        /// </summary>
        /// <param name="target">The target.</param>
        public bool ApplyPeck(DamageableThing target)
        {
            if (target == null)
            {
                // A null target is rejected with an exception rather than treated as a miss.
                throw new ArgumentNullException(nameof(target));
            }

            // Damage is dealt only when the target overlaps the peck box; otherwise the peck
            // misses and false is returned.
            if (target.HitTest(PeckBox))
            {
                damageStats.ImpactType = ImpactType.Light;
                damageStats.Amount = PeckDamage.Roll();
                // The impact point is the bottom corner of the peck box on the side the chicken
                // faces.
                target.GetHit(damageStats, PeckBox.GetPoint((IsFacingRight ? RectanglePoint.RightBottom : RectanglePoint.LeftBottom)));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Peck.
        /// </summary>
        public void Peck()
        {
            PlayAnimation(PeckAnimationName, false);
            // IsCreature is always true here, so the male light voice cue is played.
            PlaySoundCue(IsCreature ? SoundCueName.MaleVoiceLight : SoundCueName.FemaleVoiceLight);
        }

        #region Public Properties (Container Properties)

        /// <summary>
        /// Gets or sets the area during a peck attack.
        /// </summary>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public Rectangle PeckArea { get; set; }
        /// <summary>
        /// Gets a rectangle defining the chicken's peck area.
        /// </summary>
        public RectangleF PeckBox
        {
            // PeckArea is relative to the chicken; GetRelativeBox maps it to a box relative to the
            // chicken.
            get { return GetRelativeBox(PeckArea); }
        }
        /// <summary>
        /// Returns true if this chicken is currently pecking; otherwise, false.
        /// </summary>
        public bool IsPecking
        {
            // True only while the peck animation is still playing, not after it ends.
            get { return CurrentAnimation?.Name == PeckAnimationName && IsPlayingAnimation; }
        }

        #endregion
    }
}
