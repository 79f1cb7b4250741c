using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SylaTo.Scripting;

namespace NineWitches.Props
{
    /// <summary>
    /// The wooden heater.
    /// </summary>
    [TinyEntity]
    public sealed class WoodBurnerSmall : WoodBurner
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WoodBurnerSmall"/> class.
        /// </summary>
        /// <param name="name">The name of the thing.</param>
        public WoodBurnerSmall(string name) : base(name)
        {
            // Selects the small heater's sprite folder; the areas below are sized to match those
            // images.
            this.AtlasFolder = "WoodBurnerSmall";
            this.CollisionArea = new Rectangle(0, 67, 12, 4);
            this.InteractionFrameArea = new Rectangle(0, 54, 12, 17);
            this.LightAreaSize = new Vector2(20, 10);
        }
    }
}
