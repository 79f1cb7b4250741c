using System.IO;

namespace TinyEngine
{
    /// <summary>
    /// Contains helper methods for common files and folders operations.
    /// </summary>
    public static class IOHelper
    {
        #region Methods

        /// <summary>
        /// Determines whether the specified full file name is valid.
        /// <para>The file name and path should not contain invalid characters.</para>
        /// </summary>
        public static bool IsValidFileName(string fileName)
        {
            // Null, empty and whitespace-only names are rejected.
            if (string.IsNullOrWhiteSpace(fileName)) return false;

            // The directory and the file name are checked against separate character sets.
            // Separators are valid in a path but not in a file name.
            string path = Path.GetDirectoryName(fileName);
            fileName = Path.GetFileName(fileName);

            return fileName.IndexOfAny(Path.GetInvalidFileNameChars()) == -1 &&
                path.IndexOfAny(Path.GetInvalidPathChars()) == -1;
        }

        #endregion Methods
    }
}
