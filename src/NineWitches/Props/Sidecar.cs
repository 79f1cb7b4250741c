using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SylaTo.Scripting;

namespace NineWitches.Props
{
    /// <summary>
    /// The sidecar.
    /// </summary>
    [TinyEntity]
    public sealed class Sidecar : Vehicle
    {
        public Sidecar(string name) : base(name)
        {
            this.CollisionArea = new Rectangle(0, 23, 35, 5);
            this.DepthOffset = -2;
            this.Size = BodySize.Average;
            this.Speed = 100;
            // The single still frame is named after the animation, giving "NoWheel01".
            var noWheelAnimation = this.Animations.Add("NoWheel");
            noWheelAnimation.Frames.Add(noWheelAnimation.Name + "01", 1000);
            var rideAnimation = this.Animations.Add("Ride");
            rideAnimation.Frames.AddSequence("Ride", 500, 1, 3, "00");
        }

        /// <summary>
        /// Gets the position of the light.
        /// </summary>
        /// <returns>The position of the light source emitted by the thing.</returns>
        protected override Vector2 GetLightPosition()
        {
            // The light sits 28 right and 10 down, relative to the sidecar.
            return this.GetRelativePoint(28, 10);
        }
    }
}
