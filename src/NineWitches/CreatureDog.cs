/*
 * A Dog set up as a hostile creature: it uses the characters atlas, creature blood and sounds, a
 * hidden health meter and fast speed, and when combat starts it switches to an attack controller
 * that is built once and kept.
 */
using TinyEngine;
using NineWitches.AI.Controllers;
using SylaTo.Scripting;

namespace NineWitches
{
    /// <summary>
    /// Represents a creature dog.
    /// </summary>
    [TinyEntity]
    public sealed class CreatureDog : Dog
    {
        private DogAttackController combatController;

        /// <summary>
        /// Because this is true, the inherited Bite plays the MaleVoiceLight cue.
        /// </summary>
        public override bool IsCreature
        {
            get { return true; }
        }

        /// <summary>
        /// Creates an instance of CreatureDog.
        /// </summary>
        /// <param name="name">The friendly name for this dog.</param>
        public CreatureDog(string name) : base(name)
        {
            Atlas = NWGame.CharactersAtlas;
            this.AllowFastSpeed = true;
            this.BloodKind = BloodKind.Creature;
            DeathSound = SoundHelper.GetSoundCue(SoundCueName.CreatureDeath);
            this.HealthMeterVisibility = HealthMeterVisibility.Hidden;
            HitSound = SoundHelper.GetSoundCue(SoundCueName.CreaturePain);
            UseTerrainSounds = false;
        }

        /// <summary>
        /// The controller is created on the first combat only, and later combats reassign the same
        /// instance.
        /// </summary>
        protected override void OnBeginCombat()
        {
            if (combatController == null)
            {
                combatController = new DogAttackController(this);
            }
            Controller = combatController;
        }

        protected override void OnDie(DamageStats damageStats)
        {
            base.OnDie(damageStats);
            PlaySoundCue(SoundCueName.BodyFallSmall);
        }
    }
}
