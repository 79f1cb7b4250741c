namespace TinyEngine
{
    /// <summary>
    /// Pop Policy (oldest or newest sound for replacement) when instanceLimit is reached on SoundCue.
    /// </summary>
    public enum SoundCuePopMode
    {
        /// <summary>
        /// Stop oldest sound and play the new one.
        /// </summary>
        Cyclic,

        /// <summary>
        /// Play most recent sound and release older one.
        /// </summary>
        Newest
    }
}
