using System;

namespace SylaTo
{
    /// <summary>
    /// Defines methods and properties that helps with localizing the game.
    /// </summary>
    public static class LocalizationManager
    {
        /// <summary>
        /// Determines if a string is a valid text repository key. Valid keys
        /// are dotted strings, such as "interior.window.look.failed".
        /// </summary>
        /// <param name="text">
        /// A string that represents the text to evaluate.
        /// </param>
        /// <returns>
        /// True if the text is a valid repository key, false otherwise.
        /// </returns>
        public static bool IsTextRepositoryKey(string text)
        {
            // A valid key has at least one dot, no leading, trailing or doubled dot, and only
            // ASCII letters, digits and dots. "a.b" passes; "a", ".a", "a..b" and "a-b.c" fail.
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            if (text.EndsWith("."))
            {
                return false;
            }

            if (text.StartsWith("."))
            {
                return false;
            }

            if (!text.Contains("."))
            {
                return false;
            }

            if (text.Contains(".."))
            {
                return false;
            }

            for (int i = 0; i < text.Length; i++)
            {
                // Spaces, hyphens and underscores are not in the allowed set, so any of them
                // rejects the key.
                if (!"abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789.".Contains(text[i].ToString()))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
