/*
 * Represents an ordered pair of integers whose Minimum never exceeds its Maximum. Ranges compare
 * by value, pick a random number through GameHelper, and can be read from text either as one
 * integer or as two integers joined by the Separator character. A single value produces a range
 * whose two bounds are equal.
 */
using Microsoft.Xna.Framework;
using System;

namespace TinyEngine
{
    public struct Int32Range : IRange<Int32>, IEquatable<Int32Range>
    {
        /// <summary>
        /// Uses the same zero-zero pair as default(Int32Range), so an uninitialised field compares
        /// equal to Empty and reports IsEmpty.
        /// </summary>
        public static Int32Range Empty { get; } = new Int32Range(0);
        public static readonly Char Separator = '|';

        public Int32Range(Int32 value)
        {
            Minimum = value;
            Maximum = value;
        }
        /// <summary>
        /// Equal bounds are allowed; only a reversed pair such as (5, 2) throws.
        /// </summary>
        public Int32Range(Int32 minimum, Int32 maximum)
        {
            if (minimum > maximum)
            {
                throw new ArgumentOutOfRangeException("minimum", "The minimum value cannot be greater than the maximum value.");
            }
            Minimum = minimum;
            Maximum = maximum;
        }

        public Int32 Delta
        {
            get
            {
                // For (3, 10) this yields 7; a single-value range yields 0.
                return Maximum - Minimum;
            }
        }
        public override Boolean Equals(Object obj)
        {
            if (!(obj is Int32Range))
            {
                return false;
            }
            return Equals((Int32Range)obj);
        }
        public Boolean Equals(Int32Range other)
        {
            return Minimum == other.Minimum && Maximum == other.Maximum;
        }

        public override Int32 GetHashCode()
        {
            return Minimum ^ Maximum;
        }

        public Boolean IsEmpty
        {
            get
            {
                return Minimum == 0 && Maximum == 0;
            }
        }

        public Int32 Maximum { get; private set; }

        public Int32 Minimum { get; private set; }

        public Int32 Random()
        {
            return GameHelper.RandomNext(Minimum, Maximum);
        }
        /// <summary>
        /// Output like "(3-7)" is for display only; TryParse does not read it back, because it
        /// expects the Separator between the numbers.
        /// </summary>
        public override String ToString()
        {
            return String.Format("({0}-{1})", Minimum, Maximum);
        }

        public static Boolean TryParse(String value, out Int32Range result)
        {
            result = Empty;
            if (String.IsNullOrWhiteSpace(value))
            {
                return false;
            }
            // A bare integer such as "-5" is tried first, using the current culture, and becomes a
            // single-value range; the text is split only when that fails.
            if (Int32.TryParse(value, out Int32 parsedValue))
            {
                result = new Int32Range(parsedValue);
                return true;
            }

            String[] values = value.Split(Separator);
            // Text with no Separator or with more than one, such as "1|2|3", returns false here
            // and leaves result as Empty.
            if (values.Length != 2)
            {
                return false;
            }

            if (Int32.TryParse(values[0], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out Int32 minimumValue) &&
                Int32.TryParse(values[1], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out Int32 maximumValue))
            {
                // A reversed pair such as "7|3" parses, but the constructor then throws instead of
                // TryParse returning false.
                result = new Int32Range(minimumValue, maximumValue);
                return true;
            }

            return false;
        }

        public static Boolean operator ==(Int32Range range1, Int32Range range2)
        {
            return range1.Equals(range2);
        }
        public static Boolean operator !=(Int32Range range1, Int32Range range2)
        {
            return !range1.Equals(range2);
        }
    }
}
