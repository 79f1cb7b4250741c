using SylaTo.Scripting;

namespace NineWitches.Props
{
    /// <summary>
    /// A door to open or close.
    /// </summary>
    [TinyEntity]
    public sealed class LateralDoor : Door
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LateralDoor"/> class.
        /// </summary>
        /// <param name="name">The name of the thing.</param>
        public LateralDoor(string name) : base(name)
        {
        }

        /// <summary>
        /// Gets the orientation of the connection.
        /// </summary>
        public override ConnectionOrientation Orientation => ConnectionOrientation.Lateral;
    }
}
