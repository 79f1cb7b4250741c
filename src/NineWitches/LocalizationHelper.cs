using System;
using TinyEngine;
namespace NineWitches
{
    /// <summary>
    /// Provides methods for localization.
    /// </summary>
    internal static class LocalizationHelper
    {
        /// <summary>
        /// Chinese Simplified language tag.
        /// </summary>
        internal const string ChineseSimplified = "zh-CN";

        /// <summary>
        /// Chinese Traditional language tag.
        /// </summary>
        internal const string ChineseTraditional = "zh-TW";

        /// <summary>
        /// English language tag.
        /// </summary>
        internal const string English = "en-US";

        /// <summary>
        /// French language tag.
        /// </summary>
        internal const string French = "fr-FR";

        /// <summary>
        /// German language tag.
        /// </summary>
        internal const string German = "de-DE";

        /// <summary>
        /// Japanese language tag.
        /// </summary>
        internal const string Japanese = "jp-JP";

        /// <summary>
        /// Portuguese language tag.
        /// </summary>
        internal const string Portuguese = "pt-BR";

        /// <summary>
        /// Russian language tag.
        /// </summary>
        internal const string Russian = "ru-RU";

        /// <summary>
        /// Spanish language tag.
        /// </summary>
        internal const string Spanish = "es-ES";

        /// <summary>
        /// Determines if the extended cut of Starless Night will display its forbidden joke.
        /// </summary>
        /// <param name="languageTag">The language tag to check.</param>
        /// <returns><c>true</c> if the joke is allowed, <c>false</c> otherwise.</returns>
        internal static bool AllowExtendedCutJoke(string languageTag)
        {
            // Languages listed here never show the extended cut joke; any other tag, including an
            // unknown one, allows it.
            return languageTag switch
            {
                Russian or ChineseSimplified or ChineseTraditional or Japanese => false,
                _ => true
            };
        }

        /// <summary>
        /// Checks for missing characters in the sprite fonts.
        /// </summary>
        internal static void CheckCharacters()
        {
            // Each package is checked against the font family it renders with, so a missing glyph
            // is reported per language.
            foreach (var languagePackage in LanguagePackage.GetPackages())
            {
                var values = TextRepository.AsDictionary(languagePackage);
                // Matched by prefix, so both "zh-CN" and "zh-TW" go through the single Chinese
                // font.
                if (languagePackage.LanguageTag.StartsWith("zh"))
                {
                    GameHelper.CheckCharacters(SpriteFonts.Chinese, values.Values, false);
                }
                else if (languagePackage.LanguageTag.StartsWith("jp"))
                {
                    GameHelper.CheckCharacters(SpriteFonts.Japanese, values.Values, false);
                }
                else
                {
                    // Latin-script languages are checked against all three regular fonts, since
                    // any of them may render the same text.
                    GameHelper.CheckCharacters(SpriteFonts.Bold, values.Values, true);
                    GameHelper.CheckCharacters(SpriteFonts.Outlined, values.Values, true);
                    GameHelper.CheckCharacters(SpriteFonts.Regular, values.Values, true);
                }
            }
        }

        /// <summary>
        /// Encodes a localized speech bubble title.
        /// </summary>
        /// <param name="text">The text to encode.</param>
        /// <returns>The encoded text.</returns>
        internal static string EncodeSpeechBubbleTitle(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException(nameof(text));
            }
            // French gets a space before the colon, so "Nom" becomes "Nom :" while other languages
            // give "Name:".
            return text + (TextRepository.LanguagePackage.LanguageTag == French ? " :" : ":");
        }

        /// <summary>
        /// Gets all available language tags.
        /// </summary>
        /// <returns>The available language tags.</returns>
        internal static string[] GetAvailableLanguageTags()
        {
            // Japanese is not in this list even though its tag constant and font check exist.
            return new string[] { ChineseSimplified, ChineseTraditional, English, French, German, Portuguese, Russian, Spanish };
        }

        /// <summary>
        /// Gets the game logo image associated to the current language package.
        /// </summary>
        /// <returns>The game logo image.</returns>
        internal static AtlasImage GetGameLogoImage()
        {
            // With no language package loaded yet, the default logo is used.
            if (TextRepository.LanguagePackage != null)
            {
                if (TextRepository.LanguagePackage.LanguageTag == ChineseTraditional)
                {
                    return NWGame.MenuAtlas.GameLogoChineseTraditional;
                }
                else if (TextRepository.LanguagePackage.LanguageTag == ChineseSimplified)
                {
                    return NWGame.MenuAtlas.GameLogoChineseSimplified;
                }
            }
            return NWGame.MenuAtlas.GameLogo;
        }

        /// <summary>
        /// Gets the Prologue title card image to display.
        /// </summary>
        /// <returns>The Prologue image.</returns>
        internal static AtlasImage GetPrologueImage()
        {
            // Falls back to the default title card when no language package is loaded.
            if (TextRepository.LanguagePackage != null)
            {
                if (TextRepository.LanguagePackage.LanguageTag == ChineseSimplified)
                {
                    return NWGame.MenuAtlas.PrologueChineseSimplified;
                }
                else if (TextRepository.LanguagePackage.LanguageTag == ChineseTraditional)
                {
                    return NWGame.MenuAtlas.PrologueChineseTraditional;
                }
            }
            return NWGame.MenuAtlas.Prologue;
        }
    }
}
