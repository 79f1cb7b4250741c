using Microsoft.Xna.Framework;

using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Locations {
    /// <summary>
    /// A <see cref="InteractiveThing"/> that obtains its size from a named <see cref="AtlasImage"/>.
    /// </summary>
    [TinyEntity]
    public class Hotspot : InteractiveThing {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name for the new <see cref="Hotspot"/>.</param>
        public Hotspot(string name) : base(name) {
            // Transparent color makes the hotspot invisible; the one-frame image named like the
            // hotspot only gives it its size.
            Color = Color.Transparent;
            PivotOrigin = RectanglePoint.LeftTop;
            Animations.Add("Image").Frames.Add(name, 1000);
        }
    }
}
