/*
 * Each parser splits its text with the shared Split helper, which checks the part count and trims
 * every part, then converts each part with XmlConvert. Polygon text nests Vector2 text, joined
 * with ';'. Bad input surfaces as a FormatException from Split or as an exception from XmlConvert.
 */
using System;
using System.Linq;
using System.Xml;
using Microsoft.Xna.Framework;
using TinyEngine;

namespace SylaTo
{
    /// <summary>
    /// Extends <see cref="XmlConvert"/> with the engine's value types. Numbers are written with
    /// XmlConvert (culture-invariant). Formats: Color "r,g,b,a"; Rectangle and RectangleF
    /// "x,y,width,height"; Vector2 "x,y"; Polygon "x,y;x,y;...". Each To... method reads back
    /// the matching ToString.
    /// </summary>
    public static class XmlConverterExtension
    {
        public static string ToString(Color value) =>
            string.Join(",", XmlConvert.ToString(value.R), XmlConvert.ToString(value.G), XmlConvert.ToString(value.B), XmlConvert.ToString(value.A));

        public static string ToString(Rectangle value) =>
            string.Join(",", XmlConvert.ToString(value.X), XmlConvert.ToString(value.Y), XmlConvert.ToString(value.Width), XmlConvert.ToString(value.Height));

        public static string ToString(RectangleF value) =>
            string.Join(",", XmlConvert.ToString(value.X), XmlConvert.ToString(value.Y), XmlConvert.ToString(value.Width), XmlConvert.ToString(value.Height));

        public static string ToString(Vector2 value) => XmlConvert.ToString(value.X) + "," + XmlConvert.ToString(value.Y);

        /// <summary>
        /// Each vertex goes through the Vector2 overload, so a two-vertex polygon writes as
        /// "1,2;3,4", which ToPolygon splits on ';' and reads back with ToVector2.
        /// </summary>
        public static string ToString(Polygon value) => string.Join(";", value.GetVertices().Select(v => ToString(v)));

        /// <summary>Reads "r,g,b" or "r,g,b,a" (alpha 255 when omitted).</summary>
        public static Color ToColor(this string value)
        {
            var parts = Split(value, ',', 3, 4);
            // XmlConvert.ToByte rejects parts outside 0..255, so "300,0,0" throws rather than
            // wrapping; a fourth part overwrites the alpha set here.
            var color = new Color(XmlConvert.ToByte(parts[0]), XmlConvert.ToByte(parts[1]), XmlConvert.ToByte(parts[2]));
            if (parts.Length == 4)
                color.A = XmlConvert.ToByte(parts[3]);
            return color;
        }

        public static Rectangle ToRectangle(this string value)
        {
            var parts = Split(value, ',', 4, 4);
            return new Rectangle(XmlConvert.ToInt32(parts[0]), XmlConvert.ToInt32(parts[1]), XmlConvert.ToInt32(parts[2]), XmlConvert.ToInt32(parts[3]));
        }

        public static RectangleF ToRectangleF(this string value)
        {
            var parts = Split(value, ',', 4, 4);
            return new RectangleF(XmlConvert.ToSingle(parts[0]), XmlConvert.ToSingle(parts[1]), XmlConvert.ToSingle(parts[2]), XmlConvert.ToSingle(parts[3]));
        }

        public static Vector2 ToVector2(this string value)
        {
            var parts = Split(value, ',', 2, 2);
            return new Vector2(XmlConvert.ToSingle(parts[0]), XmlConvert.ToSingle(parts[1]));
        }

        /// <summary>An empty string gives an empty polygon.</summary>
        public static Polygon ToPolygon(this string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            // Whitespace-only text counts as empty. Without this check, "".Split(';') would yield
            // one blank part, and ToVector2 would throw a FormatException on it.
            if (value.Trim().Length == 0)
                return new Polygon(GameHelper.EmptyVector2Array);
            return new Polygon(value.Split(';').Select(ToVector2).ToArray());
        }

        private static string[] Split(string value, char separator, int minimumCount, int maximumCount)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            var parts = value.Split(separator);
            // The count is checked on the raw split. "1,2,3" read as a Rectangle has three parts
            // and throws here, while "1,,2,3" passes and fails later in XmlConvert.
            if (parts.Length < minimumCount || parts.Length > maximumCount)
                throw new FormatException($"'{value}' is not a valid value.");
            // Trimming lets spaced text such as "1, 2" parse as a Vector2.
            return parts.Select(p => p.Trim()).ToArray();
        }
    }
}
