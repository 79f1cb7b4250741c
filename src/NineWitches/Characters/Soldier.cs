using Microsoft.Xna.Framework;
using NineWitches.AI;
using NineWitches.AI.Controllers;
using NineWitches.Items;
using SylaTo.Scripting;

namespace NineWitches.Characters
{
    /// <summary>
    /// Represents a gun-carrying enemy, primarily to have the character instance recreated on each <see cref="RangedEncounter"/>.
    /// </summary>
    [TinyEntity]
    public class Soldier : Character
    {
        private RangedWeaponCombatController combatController;

        /// <summary>
        /// The combat controller is created lazily once and reused for each combat.
        /// </summary>
        public Soldier(string name) : base(name)
        {
            this.HitSound = SoundHelper.GetSoundCue(SoundCueName.MalePain);
        }

        protected override void OnBeginCombat()
        {
            if (this.combatController == null)
                this.combatController = new RangedWeaponCombatController(this);

            this.Controller = this.combatController;
        }
    }
}
