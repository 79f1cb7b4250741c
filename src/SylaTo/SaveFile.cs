using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;

namespace SylaTo
{
    /// <summary>
    /// Represents a save file.
    /// </summary>
    public sealed class SaveFile
    {
        internal SaveFile(string fileName, DateTime timeStamp)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("The filename cannot be null, empty or contain whitespaces.", "fileName");
            }

            // The extension is added only when none is present: "Slot3" becomes "Slot3.sav", while
            // "Slot3.bak" is kept. Extension is read here, so changing it later does not rename
            // existing instances.
            if (string.IsNullOrWhiteSpace(Path.GetExtension(fileName)))
            {
                fileName = Path.ChangeExtension(fileName, SaveFile.Extension);
            }

            this.FileName = fileName;
            this.TimeStamp = timeStamp;
        }

        /// <summary>
        /// Gets or sets the current version of the save file.
        /// </summary>
        public static Version CurrentVersion { get; set; } = new Version(1, 0);

        /// <summary>
        /// Gets the name of the save file for a given save file index.
        /// </summary>
        /// <param name="index">
        /// The index of the save file.
        /// </param>
        /// <returns>
        /// A string that represents the name of the save file.
        /// </returns>
        public static string EncodeName(int index)
        {
            // With the defaults, index 2 gives "SaveGame2.sav". The invariant culture keeps the
            // number format independent of the user's culture, e.g. -1 gives "SaveGame-1.sav".
            return Path.ChangeExtension(FileNamePrefix + index.ToString(CultureInfo.InvariantCulture), Extension);
        }

        /// <summary>
        /// Gets or sets the filename extension of a save file. Include the leading dot in the extension.
        /// </summary>
        public static string Extension { get; set; } = ".sav";

        /// <summary>
        /// Gets the name of the save file, without path.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Gets the filename prefix of a save file.
        /// </summary>
        public static string FileNamePrefix { get; private set; } = "SaveGame";

        /// <summary>
        /// Gets or sets the filename extension of a screenshot inside a save file. Include the leading dot in the extension.
        /// </summary>
        public static string ScreenshotExtension { get; set; } = ".scr";

        /// <summary>
        /// Gets the last time the save file was updated.
        /// </summary>
        public DateTime TimeStamp { get; private set; }
    }

    /// <summary>
    /// Represents a collection of SaveFile instances.
    /// </summary>
    public sealed class SaveFileCollection : Collection<SaveFile>
    {
        /// <summary>
        /// Determines if the collection contains a specific save file.
        /// </summary>
        /// <param name="fileName">
        /// The filename of the SaveFile instance.
        /// </param>
        /// <returns>
        /// True if the collection contains the specified save file, false otherwise.
        /// </returns>
        public bool Contains(string fileName)
        {
            return this.Find(fileName) != null;
        }

        /// <summary>
        /// Finds the SaveFile instance that has a given filename.
        /// </summary>
        /// <param name="fileName">
        /// A string that represents the name of the file to look for.
        /// </param>
        /// <returns>
        /// A SaveFile instance or null, if the instance cannot be found.
        /// </returns>
        public SaveFile Find(string fileName)
        {
            for (int i = 0; i < this.Count; i++)
            {
                // The match is exact and case-sensitive, and null entries are skipped. "Slot3"
                // does not find "Slot3.sav", and the first match wins.
                if (this[i]?.FileName == fileName)
                {
                    return this[i];
                }
            }

            return null;
        }
    }
}
