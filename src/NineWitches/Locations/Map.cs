using System.Linq;

using Microsoft.Xna.Framework;

using NineWitches.NPCs;

using TinyEngine;
using SylaTo;
using SylaTo.Scripting;

namespace NineWitches.Locations {
    /// <summary>
    /// Location class for the fast travel map.
    /// </summary>
    [TinyEntity]
    public sealed class Map : OutdoorLocation {

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name for the new map.</param>
        public Map(string name) : base(name) { }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Map"/> is the same instance as the fast travel map.
        /// </summary>
        public override bool IsMap => true;

        /// <summary>
        /// Gets or sets the last position of the avatar when entering the fast travel map, 
        /// in order to restore grouped team members when leaving this location.
        /// </summary>
        [TinyProperty(CodingContext.Any), PersistentProperty]
        public Vector2 LastAbductionPosition { get; set; }

        /// <summary>
        /// Set all the abducted team members as inventory items, and restore them to the last position,
        /// making the team group and follow the avatar again.
        /// </summary>
        [TinyMethod(CodingContext.Any)]
        public void RestoreAbductedTeam() {
            PlayerCharacter avatar = NWGame.Session?.Avatar;
            if (avatar != null) {

                // Del otro Location abducted al Inventory de este
                foreach (var character in new System.Collections.Generic.List<PlayerCharacter>(avatar.Location.Inventory.OfType<PlayerCharacter>())) {
                    if (character.TeamMode == TeamMode.Group) {
                        Inventory.Add(character);
                    }
                }

                // The avatar goes back to where it entered the map; grouped members are then
                // placed around it.
                avatar.Position = LastAbductionPosition;
                foreach (var character in Inventory.OfType<PlayerCharacter>()) {
                    // El avatar actual se queda en su LastAbductionPosition, todos los demás siguen al lider
                    if (!character.IsCurrentAvatar && character.TeamMode == TeamMode.Group) {
                        character.StandNearLeader();
                    }
                }
            }
        }
    }
}
