/*
 * Equips a player character with a weapon lying in the world. A weapon already held is swapped
 * back into the room as its pickable counterpart, placed where the picked weapon lay. The picked
 * weapon's linked weapon is then added to the inventory and held, and the pickable is unparented.
 */
using NineWitches.Characters;
using NineWitches.Items;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
    [TinyStatement( "pickup-weapon", CodingContext.Execution )]
    internal sealed class PickupWeaponCommand:NonAwaitableCommand
    {
        internal PickupWeaponCommand( Script script, string source, StatementArgs args )
            :base( script,source,args,2 )
        {
            CheckEntity<PlayerCharacter>( 0 );
            CheckEntity<PickableWeapon>( 1 );
        }

        protected override void OnExecute()
        {
            var character = CheckEntity<PlayerCharacter>( 0 );
            var weaponToPickup = CheckEntity<PickableWeapon>( 1 );
            if (character == null || weaponToPickup == null) return;

            var existingWeapon = character.Item as Weapon;
            //Do we have another weapon already?
            if (existingWeapon != null)
            {
                // The counterpart is found by name, "Pickable" plus the held weapon's name, so a
                // weapon named Axe maps to PickableAxe; if none exists, the old weapon is not
                // unparented.
                var pickableWeapon = NWGame.Session.GetEntity<PickableWeapon>( "Pickable"+existingWeapon.Name );
                if (pickableWeapon != null)
                {
                    //Respawn it where the picked weapon lay
                    pickableWeapon.Position = weaponToPickup.Position;
                    character.Location.Inventory.Add( pickableWeapon );
                    character.Item = null;
                    existingWeapon.Unparent();
                }
            }

            character.Inventory.Add( weaponToPickup.LinkedWeapon );
            character.Item = weaponToPickup.LinkedWeapon;
            weaponToPickup.Unparent();
        }
    }
}
