using System;
using System.Collections.Generic;

namespace TinyEngine
{
    /// <summary>
    /// The localized texts of the loaded <see cref="LanguagePackage"/>, looked up by key.
    /// </summary>
    public static class TextRepository
    {
        #region Events

        /// <summary>Occurs after a package has been loaded.</summary>
        public static event Action Loaded;

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets or sets the key of encrypted language files. It is kept as set; the language files
        /// are read as plain text.
        /// </summary>
        public static string EncryptionKey { get; set; }

        /// <summary>Gets the loaded package, or null before the first load.</summary>
        public static LanguagePackage LanguagePackage { get; private set; }

        /// <summary>Gets the number of loads so far, so users can tell that the texts changed.</summary>
        public static int LoadCount { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>Gets the entries of a package, whether it is loaded or not.</summary>
        public static IDictionary<string, string> AsDictionary(LanguagePackage languagePackage)
        {
            if (languagePackage == null)
                throw new ArgumentNullException(nameof(languagePackage));

            return new Dictionary<string, string>(languagePackage.GetValues());
        }

        /// <summary>Determines whether the loaded package has a text for the key.</summary>
        public static bool ContainsKey(string key)
        {
            return GetValue(key) != null;
        }

        /// <summary>Gets the text of a key from the loaded package, or null if there is none.</summary>
        public static string GetValue(string key)
        {
            if (key == null || LanguagePackage == null)
                return null;

            LanguagePackage.GetValues().TryGetValue(key, out var value);
            return value;
        }

        /// <summary>Makes a package the source of the texts and raises <see cref="Loaded"/>.</summary>
        public static void Load(LanguagePackage languagePackage)
        {
            if (languagePackage == null)
                throw new ArgumentNullException(nameof(languagePackage));

            // Read first, so a missing or broken file leaves the current package in place.
            languagePackage.GetValues();
            LanguagePackage = languagePackage;
            LoadCount++;
            Loaded?.Invoke();
        }

        #endregion Methods
    }
}
