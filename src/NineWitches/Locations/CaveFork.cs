using System.Linq;

using SylaTo;
using SylaTo.Scripting;

namespace NineWitches.Locations
{
    /// <summary>
    /// A <see cref="Location"/> that keeps the index of the current inner cave.
    /// </summary>
    [TinyEntity]
    public class CaveFork : Location {

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name for the new <see cref="CaveFork"/>.</param>
        public CaveFork(string name) : base(name) { }

        /// <summary>
        /// Gets or sets the index of the current inner cave.
        /// </summary>
        [TinyProperty(CodingContext.Any), PersistentProperty]
        public int CaveIndex { get; set; }
    }
}
