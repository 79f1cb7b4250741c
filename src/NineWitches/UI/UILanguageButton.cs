using System;
using System.Collections.Generic;
using TinyEngine;

namespace NineWitches.UI
{
    /// <summary>
    /// Menu option whose value is the loaded language package; stepping the value reloads the text
    /// repository with another package.
    /// </summary>
    public sealed class UILanguageButton : UIValueMenuButton<LanguagePackage>
    {
        public UILanguageButton(UIMenuGroup menuGroup)
            : base(menuGroup, MenuButtonKind.Language, null)
        {
        }

        protected override void OnInvalidate()
        {
            base.OnInvalidate();

            // Append the translated name of the language in parentheses.
            string translationKey = TextRepository.LanguagePackage == null ? "?" : "Languages." + TextRepository.LanguagePackage.LanguageTag;
            // The base invalidate sets Text first, so the language name is appended to the fresh
            // label, never to an earlier appended one.
            Text = Text + " <" + TextRepository.GetValue(translationKey) + ">";
        }

        protected override bool OnNextValue()
        {
            // A fresh list is built on each press; wrap order follows the order GetPackages
            // yields.
            var packages = new List<LanguagePackage>(LanguagePackage.GetPackages());

            // If there is only one language pack, changing the value is not possible.
            if (packages.Count < 2)
                return false;

            // Select the next language package.
            int index = packages.IndexOf(TextRepository.LanguagePackage);

            // This shouldn't happen, but protect against specifying an invalid language tag string.
            if (index == -1)
                return false;

            // Wraps from the last package to the first, e.g. with 3 packages index 2 becomes 0.
            if (index == (packages.Count - 1))
                index = 0;
            else
                index++;

            // Loading a package changes every translated string, so callers get true and
            // invalidate.
            TextRepository.Load(packages[index]);
            return true;
        }

        protected override bool OnPreviousValue()
        {
            var packages = new List<LanguagePackage>(LanguagePackage.GetPackages());

            // If there is only one language pack, changing the value is not possible.
            if (packages.Count < 2)
                return false;

            // Select the previous language package.
            int index = packages.IndexOf(TextRepository.LanguagePackage);

            // This shouldn't happen, but protect against specifying an invalid language tag string.
            if (index == -1)
                return false;

            // Wraps from the first package to the last, e.g. with 3 packages index 0 becomes 2.
            if (index == 0)
                index = packages.Count - 1;
            else
                index--;

            TextRepository.Load(packages[index]);
            return true;
        }

        public override LanguagePackage CurrentValue
        {
            get { return TextRepository.LanguagePackage; }
        }
    }
}
