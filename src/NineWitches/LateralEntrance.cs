using SylaTo.Scripting;
namespace NineWitches
{
    /// <summary>
    /// Represents a 2D entrance on a screen.
    /// </summary>
    [TinyEntity]
    public sealed class LateralEntrance : Entrance
    {
        public LateralEntrance(string name) : base(name) { }

        /// <summary>
        /// Marks this entrance as a lateral connection.
        /// </summary>
        public override ConnectionOrientation Orientation => ConnectionOrientation.Lateral;
    }
}
