using System.Collections.Generic;
using System.Linq;

using SylaTo.Scripting;
using TinyEngine;

using NineWitches.NPCs;
using NineWitches.NPCs.Animals;

namespace NineWitches.Locations {
    /// <summary>
    /// An <see cref="IndoorLocation"/> with a helper method to make its fishes laugh.
    /// </summary>
    [TinyEntity]
    public class CaveLagoon : IndoorLocation {

        private readonly List<LagoonFish> fishes = new List<LagoonFish>();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name for the new <see cref="CaveLagoon"/>.</param>
        public CaveLagoon(string name) : base(name) {
        }

        /// <summary>
        /// Make a random fish within its laugh area to laugh.
        /// </summary>
        /// <returns>The result of the fish laugh, or false if there is no fish within its laugh area.</returns>
        [TinyMethod(CodingContext.Any)]
        public bool Laugh() {
            // The list is reused between calls and cleared first, so fish from an earlier call are
            // never picked.
            fishes.Clear();
            foreach (var fish in Inventory.OfType<LagoonFish>()) {
                if (fish.IsWithinLaughArea) {
                    fishes.Add(fish);
                }
            }

            if (fishes.Count == 0) {
                return false;
            }

            // Only reached with at least one candidate, so the random pick always has an element
            // to choose.
            return GameHelper.GetRandomElement(fishes).Laugh();
        }

    }
}
