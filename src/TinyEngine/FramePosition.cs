namespace TinyEngine
{
    /// <summary>
    /// Specifies which frame to play from an animation.
    /// </summary>
    public enum FramePosition
    {
        /// <summary>
        /// The values are explicit, so reordering the members does not change them.
        /// </summary>
        RandomFrame = 4,
        FirstFrame = 0,
        LastFrame = 3,
        NextFrame = 1,
        PreviousFrame = 2
    }
}
