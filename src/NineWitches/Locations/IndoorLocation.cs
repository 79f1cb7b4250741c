using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Locations {
    /// <summary>
    /// A <see cref="Location"/> that allows the spawning of worms.
    /// </summary>
    [TinyEntity]
    public class IndoorLocation : Location {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name for the new <see cref="IndoorLocation"/>.</param>
        public IndoorLocation(string name) : base(name) {
            // Indoor locations differ from a plain location only by allowing worms.
            AllowWorms = true;
        }
    }
}
