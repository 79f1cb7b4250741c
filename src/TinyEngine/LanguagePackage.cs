using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;

namespace TinyEngine
{
    /// <summary>
    /// A language file registered for a language tag. The file is a UTF-8 text with one
    /// "Key=Value" entry per line (split at the first '='); "\n" in a value stands for a line break;
    /// blank lines and lines starting with '#' are skipped. It is read the first time its texts are
    /// needed.
    /// </summary>
    public sealed class LanguagePackage
    {
        #region Fields

        private static readonly List<LanguagePackage> packages = new List<LanguagePackage>();
        private readonly string path;
        private Dictionary<string, string> values;

        #endregion Fields

        #region Constructors

        private LanguagePackage(string languageTag, string path)
        {
            LanguageTag = languageTag;
            this.path = path;
        }

        #endregion Constructors

        #region Properties

        /// <summary>Gets the file name extension of language files.</summary>
        public static string DefaultExtension => ".lang";

        /// <summary>Gets the name of the language: its own text under "Languages.&lt;tag&gt;", or else the tag.</summary>
        public string DisplayName
        {
            get
            {
                GetValues().TryGetValue("Languages." + LanguageTag, out var name);
                return string.IsNullOrEmpty(name) ? LanguageTag : name;
            }
        }

        /// <summary>Gets the language tag, such as "en-US".</summary>
        public string LanguageTag { get; }

        /// <summary>Gets the Windows locale identifier of the language, or 0 if the tag names no known culture.</summary>
        public int LCID
        {
            get
            {
                try
                {
                    return CultureInfo.GetCultureInfo(LanguageTag).LCID;
                }
                catch (CultureNotFoundException)
                {
                    return 0;
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>Registers the language file of a language tag. The file is not read yet.</summary>
        public static void Add(string languageTag, string path)
        {
            if (string.IsNullOrWhiteSpace(languageTag))
                throw new ArgumentNullException(nameof(languageTag));
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentNullException(nameof(path));
            if (GetPackage(languageTag) != null)
                throw new ArgumentException("A package with the same language tag already exists.", nameof(languageTag));

            packages.Add(new LanguagePackage(languageTag, path));
        }

        /// <summary>Gets the package of a language tag (ignoring case), or null.</summary>
        public static LanguagePackage GetPackage(string languageTag)
        {
            return GetPackage(languageTag, false);
        }

        /// <summary>
        /// Gets the package of a language tag (ignoring case). With fallbackToLanguageOnly, a tag
        /// with no package of its own matches the first package of the same language, so "en-GB"
        /// finds "en-US". Returns null if none matches.
        /// </summary>
        public static LanguagePackage GetPackage(string languageTag, bool fallbackToLanguageOnly)
        {
            if (string.IsNullOrEmpty(languageTag))
                return null;

            var package = packages.Find(p => string.Equals(p.LanguageTag, languageTag, StringComparison.OrdinalIgnoreCase));
            if (package == null && fallbackToLanguageOnly)
            {
                var language = GetLanguage(languageTag);
                package = packages.Find(p => string.Equals(GetLanguage(p.LanguageTag), language, StringComparison.OrdinalIgnoreCase));
            }
            return package;
        }

        /// <summary>Gets the registered packages in the order they were added.</summary>
        public static IEnumerable<LanguagePackage> GetPackages()
        {
            return packages.AsReadOnly();
        }

        private static string GetLanguage(string languageTag)
        {
            int index = languageTag.IndexOfAny(new[] { '-', '_' });
            return index < 0 ? languageTag : languageTag.Substring(0, index);
        }

        /// <summary>Gets the entries of the file, reading it on first use.</summary>
        internal IReadOnlyDictionary<string, string> GetValues()
        {
            if (values == null)
            {
                var result = new Dictionary<string, string>(StringComparer.Ordinal);
                using (var stream = Path.IsPathRooted(path) ? File.OpenRead(path) : TitleContainer.OpenStream(path))
                using (var reader = new StreamReader(stream))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Length == 0 || line[0] == '#')
                            continue;

                        int index = line.IndexOf('=');
                        if (index < 0)
                            continue;

                        result[line.Substring(0, index)] = line.Substring(index + 1).Replace("\\n", "\n");
                    }
                }
                values = result;
            }
            return values;
        }

        public override string ToString()
        {
            return LanguageTag;
        }

        #endregion Methods
    }
}
