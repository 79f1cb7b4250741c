/*
 * Keeps the fonts and text metrics used for drawing text, and switches them between a default set
 * and Chinese or Japanese sets. Each Load*Set method replaces Regular, Bold and Outlined together
 * with line spacing, journal spacing, bullet offset, scale and typing factors. All values read
 * afterwards therefore belong to one set. The static constructor loads fonts from content under
 * "Fonts/" before first use and ends on the default set.
 */
using Microsoft.Xna.Framework.Graphics;
using System;
using TinyEngine;

namespace NineWitches
{
    public static class SpriteFonts
    {
        static SpriteFonts()
        {
            // Loads each font named in the enum once before any set is chosen.
            foreach (FontName fontName in Enum.GetValues(typeof(FontName)))
            {
                LoadFont(fontName);
            }

            Chinese = LoadFont(FontName.Chinese);
            Japanese = LoadFont(FontName.Japanese);

            LoadDefaultSet();
        }

        private static SpriteFont LoadFont(FontName fontName)
        {
            return TinyGame.Instance.Content.Load<SpriteFont>($"Fonts/{fontName}");
        }

        public static SpriteFont Bold { get; private set; }

        public static SpriteFont Chinese { get; private set; }

        public static FontSet CurrentSet { get; private set; }

        public static SpriteFont Outlined { get; private set; }

        public static SpriteFont Japanese { get; private set; }

        public static int JournalLineSpacing { get; private set; }

        public static void LoadChineseSet()
        {
            CurrentSet = FontSet.Chinese;

            Chinese = LoadFont(FontName.Chinese);

            // In the Chinese set, Regular, Bold and Outlined are the same SpriteFont object, so
            // the line spacing of 20 and spacing of 2 apply to all three. ScaleFactor is 3.4,
            // against 1 in the default set.
            Regular = Chinese;
            Regular.LineSpacing = 20;
            Regular.Spacing = 2f;

            Bold = Regular;
            Bold.LineSpacing = Regular.LineSpacing;
            Bold.Spacing = Regular.Spacing;

            Outlined = Regular;
            Outlined.LineSpacing = Regular.LineSpacing;
            Outlined.Spacing = Regular.Spacing;

            JournalLineSpacing = 22;
            OptionBulletVerticalOffset = 0;
            ScaleFactor = 3.4f;
            SingleBackgroundShadow = true;
            TextTypingFactor = 4f;
        }

        public static void LoadDefaultSet()
        {
            CurrentSet = FontSet.Default;

            // The fonts are fetched through the content manager again and their metrics are set
            // back to the default values. Outlined gets a negative spacing of -8, which draws its
            // glyphs closer together. Switching back after a Chinese or Japanese set therefore
            // restores the default metrics.
            Outlined = LoadFont(FontName.Outlined);
            Outlined.LineSpacing = 70;
            Outlined.Spacing = -8;

            Regular = LoadFont(FontName.Regular);
            Regular.LineSpacing = 70;
            Regular.Spacing = 3;

            Bold = LoadFont(FontName.Bold);
            Bold.LineSpacing = 70;
            Bold.Spacing = 4;

            JournalLineSpacing = 76;
            OptionBulletVerticalOffset = 0;
            ScaleFactor = 1f;
            SingleBackgroundShadow = false;
            TextTypingFactor = 1f;
        }

        public static void LoadJapaneseSet()
        {
            CurrentSet = FontSet.Japanese;

            Japanese = LoadFont(FontName.Japanese);

            // As in the Chinese set, all three fonts share one object. Japanese uses line spacing
            // 23, journal spacing 25, a bullet offset of 2, and scale and typing factors of 3.
            Regular = Japanese;
            Regular.LineSpacing = 23;
            Regular.Spacing = 2f;

            Bold = Regular;
            Bold.LineSpacing = Regular.LineSpacing;
            Bold.Spacing = Regular.Spacing;

            Outlined = Regular;
            Outlined.LineSpacing = Regular.LineSpacing;
            Outlined.Spacing = Regular.Spacing;

            JournalLineSpacing = 25;
            OptionBulletVerticalOffset = 2;
            ScaleFactor = 3f;
            SingleBackgroundShadow = true;
            TextTypingFactor = 3f;
        }

        public static int OptionBulletVerticalOffset { get; private set; }

        public static SpriteFont Regular { get; private set; }

        public static float ScaleFactor { get; private set; }

        public static bool SingleBackgroundShadow { get; private set; }

        public static float TextTypingFactor { get; private set; }

        /// <summary>
        /// Member names double as asset names, loaded from "Fonts/" plus the name.
        /// </summary>
        private enum FontName
        {
            Chinese,
            Japanese,
            Bold,
            Outlined,
            Regular
        }
    }
}
