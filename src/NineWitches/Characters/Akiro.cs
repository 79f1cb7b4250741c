using Microsoft.Xna.Framework;
using NineWitches.Input;
using NineWitches.Items;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Characters
{
    /// <summary>
    /// Represents the character named Akiro.
    /// </summary>
    [TinyEntity]
    public sealed class Akiro : PlayerCharacter
    {
        private int dodgeCooldown;
        private readonly AkiroJammedPistolState jammedPistolState;

        /// <summary>
        /// Initializes a new instance of the <see cref="Akiro"/> class for the given name.
        /// </summary>
        /// <param name="name">The name for the new instance.</param>
        public Akiro(string name) : base(name)
        {
            this.InputHandler = new AkiroInputHandler(this);
            this.Marker = NWGame.UIAtlas.AvatarMarkerYellow;
            this.jammedPistolState = new AkiroJammedPistolState(this);
        }

        /// <summary>
        /// Performs custom work when an item has been used.
        /// </summary>
        /// <returns>
        /// True to consider the item used; false to handle using the item as normal.
        /// </returns>
        protected override bool OnCustomUseItem()
        {
            // A jammed pistol consumes the use and switches to the jammed state instead of firing.
            if (this.Item is Nambu pis && pis.TestJammed())
            {
                SoundHelper.Play(SoundCueName.NambuJam);
                ChangeState(this.jammedPistolState);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Performs custom work when a dodge has been performed.
        /// </summary>
        protected override void OnDodge()
        {
            base.OnDodge();
            PlaySoundCue(SoundCueName.WhooshSmall);
            // Milliseconds before CanDodge can be true again.
            this.dodgeCooldown = 500;
        }

        /// <summary>
        /// Performs the necessary work when the interaction area of the host is calculated.
        /// </summary>
        protected override void OnInvalidateInteractionArea()
        {
            // The tall box is used only when Akiro is the current avatar off a map location;
            // otherwise a short box near the feet.
            if (IsCurrentAvatar && (this.Location == null || !this.Location.IsMap))
                InteractionArea = new Rectangle(7, 2, 7, 18);
            else
                InteractionArea = new Rectangle(0, 13, 21, 7);
        }

        /// <summary>
        /// Updates the instance.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            // Combat forces a weapon into Akiro's hands.
            if (NWGame.Session.IsCombatInProgress && !IsEquipped)
                EquipWeapon();

            // Outside combat and awaited scripts the held item is put away, each frame it is found
            // set.
            if (!NWGame.Session.IsAwaiting && !NWGame.Session.IsCombatInProgress && Item != null)
            {
                Item = null;
                SoundHelper.Play(SoundCueName.UnequipItem);
            }

            // The cooldown can go below zero; CanDodge treats any value up to zero as ready.
            if (this.dodgeCooldown > 0)
                this.dodgeCooldown -= gameTime.ElapsedGameTime.Milliseconds;
        }

        /// <summary>
        /// Gets a value determining if Akiro can dodge enemy attacks.
        /// </summary>
        public override bool CanDodge => this.dodgeCooldown <= 0 && base.CanDodge;

        /// <summary>
        /// Adds a default weapon for the <see cref="PlayerCharacter"/> to the inventory and equips it.
        /// </summary>
        public override void EquipDefaultWeapon()
        {
            // The default gun is given only if no pickable pistol lies in the current location.
            if (this.Location.Inventory.Find("PickableNambu") == null)
            {
                Weapon gun = NWGame.Session.GetEntity<Weapon>("Nambu");
                this.Inventory.Add(gun);
                EquipWeapon();
            }
        }

        /// <summary>
        /// Gets the current follower for this avatar.
        /// </summary>
        /// <remarks>
        /// Since the avatar can change depending on the session state, this serves to determine if the follower is valid or not.
        /// </remarks>
        public override PlayerCharacter Follower => PlayerCharacter.IsFollower(NWGame.Session.Professor) ? NWGame.Session.Professor : null;

        /// <summary>
        /// Gets the current input binding for the B button.
        /// </summary>
        public override GameInputBinding GetBindingB()
        {
            if (this.Item is Weapon weapon)
                return weapon.Melee ? GameInputBinding.AvatarSlash : GameInputBinding.AvatarShoot;

            return GameInputBinding.AvatarEmptyCommandB;
        }

        /// <summary>
        /// Gets the current input binding for the Y button.
        /// </summary>
        public override GameInputBinding GetBindingY()
        {
            if (NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.Inventory) && !NWGame.Session.IsCombatInProgress)
                return GameInputBinding.AvatarInventory;

            if (NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.Dodge) && NWGame.Session.IsCombatInProgress)
                return GameInputBinding.AvatarSomersault;

            return GameInputBinding.AvatarEmptyCommandY;
        }
    }
}
