using NineWitches.Items;
using TinyEngine;
using SylaTo.Scripting;

namespace NineWitches
{
    /// <summary>
    /// Represents the item that can be picked when combating, in which both player and enemy can have the chance
    /// to get new weapons.
    /// </summary>
    [TinyEntity]
    public sealed class PickableWeapon : InteractiveThing
    {
        #region Public Properties (Container Properties)

        /// <summary>
        /// Gets or sets the weapon that is linked to this item. If a weapon is linked
        /// to this item, then all its properties will be programmed following to the weapon's ones.
        /// </summary>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public Weapon LinkedWeapon { get; set; }
        /// <summary>
        /// Returns true if this item can be interacted at the moment (true/false).
        /// </summary>
        public override bool CanInteract
        {
            // The weapon can be picked up only during combat.
            get { return NWGame.Session.IsCombatInProgress && base.CanInteract; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of PickableWeapon.
        /// </summary>
        /// <param name="name">The name of this item.</param>
        public PickableWeapon(string name) : base(name)
        {
            Atlas = NWGame.EnvironmentAtlas;
            var ammoAnim = Animations.Add("Ammo");
            
            // The first frame holds for a random 2000 to 2500 ms, so placed weapons do not flicker
            // in sync.
            ammoAnim.Frames.Add(name + "-01", GameHelper.RandomNext(2000, 2500));
            ammoAnim.Frames.Add(name + "-02", 100);
            ammoAnim.Frames.Add(name + "-01", 100);
            ammoAnim.Frames.Add(name + "-02", 100);

            var emptyAnim = Animations.Add("Empty");
            emptyAnim.Frames.Add(name + "-01", 20000);
        }

        #endregion

        protected override void OnParentChanged()
        {
            base.OnParentChanged();

            // A weapon placed in a location outside combat is recharged.
            if (Parent is Location && !NWGame.Session.IsCombatInProgress)
            {
                LinkedWeapon?.Recharge();
            }

            if (LinkedWeapon != null)
            {
                // A weapon that degrades and has no count left shows the empty animation; others
                // show the ammo animation.
                if (LinkedWeapon.AllowDegradation && LinkedWeapon.Count == 0)
                {
                    PlayAnimation("Empty");
                }
                else
                {
                    PlayAnimation("Ammo");
                }
            }
        }
    }
}
