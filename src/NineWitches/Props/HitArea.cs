using Microsoft.Xna.Framework.Graphics;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Props
{
    /// <summary>
    /// A prop entity to display hit area.
    /// </summary>
    [TinyEntity]
    public sealed class HitArea : Prop
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HitArea"/> class.
        /// </summary>
        /// <param name="name">The name of the thing.</param>
        public HitArea(string name) : base(name)
        {
            this.Atlas = NWGame.PropsAtlas;
            this.PivotOrigin = RectanglePoint.LeftTop;
        }

        /// <summary>
        /// Gets a value indicating whether the thing can be drawn.
        /// </summary>
        public override bool CanDraw => false;
    }
}
