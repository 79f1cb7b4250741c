using System;

namespace SylaTo
{
    /// <summary>
    /// Helps with the deserializion of a save file.
    /// </summary>
    public sealed class SaveFileInfo
    {
        /// <summary>
        /// Values are stored exactly as given; nothing is validated, so a null version or a
        /// negative chapter is kept.
        /// </summary>
        public SaveFileInfo(Version version, DateTime lastSaved, int chapter, TimeSpan playTime)
        {
            this.Version = version;
            this.LastSaved = lastSaved;
            this.Chapter = chapter;
            this.PlayTime = playTime;
        }

        /// <summary>
        /// Gets the chapter number of the save file.
        /// </summary>
        public int Chapter { get; private set; }

        /// <summary>
        /// Gets the date and time when the Save file was last saved.
        /// </summary>
        public DateTime LastSaved { get; private set; }

        /// <summary>
        /// Gets the total amount of time the player played, according to the player driven time.
        /// </summary>
        public TimeSpan PlayTime { get; private set; }

        /// <summary>
        /// Gets the version of the Save file.
        /// </summary>
        public Version Version { get; private set; }
    }
}
