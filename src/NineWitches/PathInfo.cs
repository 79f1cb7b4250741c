/*
 * Folder names for game assets, plus relative paths that Path.Combine joins with the platform's
 * directory separator.
 */
using System.IO;

namespace NineWitches
{
    /// <summary>
    /// Holds a collection of information regarding the paths to the game and system assets.
    /// </summary>
    internal static class PathInfo
    {
        internal const string Atlases = "Atlases";
        internal const string Effects = "Effects";
        internal const string Fonts = "Fonts";
        internal const string Root = "Content";
        internal const string Videos = "Videos";
        
        /// <summary>
        /// These are static readonly rather than const because Path.Combine runs when the type
        /// initializes, not at compile time.
        /// </summary>
        internal static readonly string Music = Path.Combine("Audio", "Music");
        internal static readonly string SFX = Path.Combine("Audio", "FX");
        internal static readonly string System = Path.Combine("Content", "System");
        internal static readonly string Text = Path.Combine("Content", "Text");

        /// <summary>
        /// Prefixes the asset name with the atlas folder, so "Hero" becomes "Atlases/Hero" where
        /// the separator is a forward slash.
        /// </summary>
        internal static string EncodeAtlasPath(string assetName)
        {
            return Path.Combine(PathInfo.Atlases, assetName);
        }

        internal static string EncodeVideoPath(string assetName)
        {
            return Path.Combine(PathInfo.Videos, assetName);
        }
    }
}
