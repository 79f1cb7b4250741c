using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SylaTo.Scripting;

namespace NineWitches.Props
{
    /// <summary>
    /// The cauldron.
    /// </summary>
    [TinyEntity]
    public sealed class Cauldron : Prop
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Cauldron"/> class.
        /// </summary>
        /// <param name="name">The name of the thing.</param>
        public Cauldron(string name) : base(name)
        {
            this.Atlas = NWGame.PropsAtlas;
            this.CollisionArea = new Rectangle(13, 19, 19, 7);
            // Depth is lowered by one, which shifts draw ordering against neighbouring things.
            this.DepthOffset = -1;
            this.HitArea = new Rectangle(14, 8, 16, 18);
            this.InteractionArea = new Rectangle(13, 7, 19, 19);
            this.Material = Material.Metal;

            // A single still frame under the empty animation name.
            this.Animations.Add("")
                .Frames.Add("Cauldron01", 1000);
        }
    }
}
