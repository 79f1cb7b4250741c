using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
    /// <summary>
    /// Represents the entrance to a location.
    /// </summary>
    [TinyEntity]
    public class Entrance : Connection
    {
        /// <summary>
        /// Creates an instance of Entrance.
        /// </summary>
        /// <param name="name">The friendly name given to this entrance.</param>
        public Entrance(string name) : base(name)
        {
            // A hotspot whose interaction verb is Enter.
            this.IsHotspot = true;
            this.Verb = InteractionVerb.Enter;
        }
    }
}
