/*
 * A door whose connection orientation is always Downward; everything else comes from Door.
 */
using SylaTo.Scripting;

namespace NineWitches.Props
{
    [TinyEntity]
    public sealed class DownwardDoor : Door
    {
        public DownwardDoor(string name) : base(name) { }
        public override ConnectionOrientation Orientation => ConnectionOrientation.Downward;
    }
}
