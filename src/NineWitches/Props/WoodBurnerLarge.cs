using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SylaTo.Scripting;

namespace NineWitches.Props
{
    /// <summary>
    /// The large wooden heater.
    /// </summary>
    [TinyEntity]
    public sealed class WoodBurnerLarge : WoodBurner
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WoodBurnerLarge"/> class.
        /// </summary>
        /// <param name="name">The name of the thing.</param>
        public WoodBurnerLarge(string name) : base(name)
        {
            // Selects the large heater's sprite folder; the areas below are sized to match those
            // images.
            this.AtlasFolder = "WoodBurnerLarge";
            this.CollisionArea = new Rectangle(0, 79, 22, 10);
            this.InteractionFrameArea = new Rectangle(0, 62, 20, 25);
            this.LightAreaSize = new Vector2(40, 14);
        }
    }
}
