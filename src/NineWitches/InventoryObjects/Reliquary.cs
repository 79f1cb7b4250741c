using System;
using Microsoft.Xna.Framework.Content;
using SylaTo;
using SylaTo.Scripting;

namespace NineWitches.InventoryObjects
{
    /// <summary>
    /// Represents an urn which holds keys and tokens.
    /// </summary>
    [TinyEntity]
    public sealed class Reliquary : InventoryObject
    {
        /// <summary>
        /// Gets or sets a <c>int</c> value that indicates which <see cref="Portcullis.DarkBead"/> has been located in this reliquary.
        /// </summary>
        [PersistentProperty]
        [TinyProperty(CodingContext.Any)]
        public int DarkBeadIndex
        {
            // Defaults to -1 until a dark bead has been located here, so any value of zero or more
            // records a found bead.
            get;
            set;
        } = -1;

        /// <summary>
        /// Gets or sets a Boolean value indicating whether the player still has a way to open this reliquary.
        /// </summary>
        /// <value><c>true</c> if the player still has a way to open this reliquary; otherwise, <c>false</c>.</value>
        [PersistentProperty]
        [TinyProperty(CodingContext.Any)]
        public bool HasKey
        {
            // Starts as true, so a new reliquary can be opened until a script clears this flag.
            get;
            set;
        } = true;

        /// <summary>
        /// Gets or sets a Boolean value indicating whether the player is currently inspecting the contents of the reliquary.
        /// </summary>
        /// <value><c>true</c> if the player is currently inspecting the contents of the reliquary; otherwise, <c>false</c>.</value>
        [PersistentProperty]
        [TinyProperty(CodingContext.Any)]
        public bool IsOpen
        {
            // Persisted with the others, so a reliquary left open is still open after the session
            // is restored.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a <c>int</c> value that indicates which <see cref="Portcullis.WhiteBead"/> has been located in this reliquary.
        /// </summary>
        [PersistentProperty]
        [TinyProperty(CodingContext.Any)]
        public int WhiteBeadIndex
        {
            // Defaults to -1 until a white bead has been located here, mirroring the dark bead
            // index.
            get;
            set;
        } = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="Reliquary" /> class.
        /// </summary>
        /// <param name="name">A name that uniquely identifies the <see cref="Thing" /> within the <see cref="GameSession" />.</param>
        public Reliquary(string name)
            : base(name)
        { }
    }
}
