namespace TinyEngine
{
    /// <summary>
    /// A plain holder of cue settings. The setters store values as given and do not enforce the
    /// ranges stated on Pan, Pitch and Volume, or a positive InstanceLimit.
    /// </summary>
    public sealed class SoundCueSettings
    {
        /// <summary>
        /// Gets or sets the SoundCategory for all sounds managed by the object. Changing this value affects all sounds played.
        /// </summary>
        public SoundCategory Category { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of instances of SoundEffect that may play at one time. Once this value is met, attempting to play another SoundEffect will either result in an exception being thrown, or the currently playing SoundEffect is replaced with the incoming sound depending on the policy specified.
        /// </summary>
        public int InstanceLimit { get; set; }

        /// <summary>
        /// Gets or sets a boolean value indicating whether the cue restart when played.
        /// </summary>
        public bool IsLooped { get; set; }

        /// <summary>
        /// Gets or sets the pan normalized in the range between -1.0f (full left) and 1.0f (full right).
        /// </summary>
        public float Pan { get; set; }

        /// <summary>
        /// Gets or sets the pitch in the range between -1.0f (down one octave) and 1.0f (up one octave).
        /// </summary>
        public float Pitch { get; set; }

        /// <summary>
        /// Gets or sets an enum used to determine pop policy.
        /// </summary>
        public SoundCuePopMode PopMode { get; set; }

        /// <summary>
        /// Gets or sets the sound names. The name should contain the full path (if any) to the sound relative to the Content folder, excluding the extension.
        /// </summary>
        public string SoundNames { get; set; }

        /// <summary>
        /// Gets or sets the volume for the sound effect in the range between 0.0f and 1.0f.
        /// </summary>
        public float Volume { get; set; }
    }
}
