/*
 * Holds a dice expression as three integers. Roll starts from Modifier and adds Count draws of 1
 * to Sides from GameHelper.RandomNext. TryParse builds the struct from text, and ToString writes a
 * form TryParse reads back. Two rolls are equal when all three numbers match.
 */
using System;
using System.Globalization;

namespace TinyEngine
{
	/// <summary>
	/// A roll expression such as "2d6+1": Count dice with Sides faces, plus Modifier. A plain
	/// number ("3") is a fixed result. <see cref="Empty"/> always rolls 0.
	/// </summary>
	public struct DiceRoll : IEquatable<DiceRoll>
	{
		/// <summary>
		/// Equal to default(DiceRoll), so a failed TryParse and a parsed "0" compare equal.
		/// </summary>
		public static readonly DiceRoll Empty = new DiceRoll();

		public DiceRoll(int count, int sides, int modifier)
		{
			Count = count;
			Sides = sides;
			Modifier = modifier;
		}

		public int Count { get; }
		public int Sides { get; }
		public int Modifier { get; }

		public int Roll()
		{
			// Both bounds are included, so 2d6+1 starts at 1 and adds two draws of 1 to 6, giving
			// 3 to 13; a Count of 0 returns Modifier alone.
			int total = Modifier;
			for (int i = 0; i < Count; i++)
				total += GameHelper.RandomNext(1, Sides);
			return total;
		}

		/// <summary>
		/// Parses "[count]d&lt;sides&gt;[+|-modifier]" (count 1 when omitted) or a plain integer.
		/// Spaces are ignored and "D" is accepted.
		/// </summary>
		public static bool TryParse(string value, out DiceRoll result)
		{
			result = Empty;
			if (string.IsNullOrWhiteSpace(value))
				return false;

			string text = value.Replace(" ", string.Empty).ToLowerInvariant();
			int d = text.IndexOf('d');
			if (d < 0)
			{
				if (!TryParseInt(text, out int constant))
					return false;
				// Count 0 marks a fixed number, which ToString writes back without a "d".
				result = new DiceRoll(0, 0, constant);
				return true;
			}

			int count = 1;
			if (d > 0 && (!TryParseInt(text.Substring(0, d), out count) || count < 0))
				return false;

			string rest = text.Substring(d + 1);
			// The first sign after the "d" splits sides from modifier, and the sign stays in the
			// modifier text: "3d8-2" gives rest "8" and modifier -2.
			int sign = rest.IndexOfAny(new[] { '+', '-' });
			int modifier = 0;
			if (sign >= 0)
			{
				if (!TryParseInt(rest.Substring(sign), out modifier))
					return false;
				rest = rest.Substring(0, sign);
			}

			if (!TryParseInt(rest, out int sides) || sides < 1)
				return false;

			result = new DiceRoll(count, sides, modifier);
			return true;
		}

		private static bool TryParseInt(string text, out int value) =>
			int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value);

		public bool Equals(DiceRoll other) => Count == other.Count && Sides == other.Sides && Modifier == other.Modifier;

		public override bool Equals(object obj) => obj is DiceRoll other && Equals(other);

		public override int GetHashCode() => HashCode.Combine(Count, Sides, Modifier);

		public override string ToString()
		{
			if (Count == 0)
				return Modifier.ToString(CultureInfo.InvariantCulture);
			string modifier = Modifier == 0 ? string.Empty : Modifier.ToString("+0;-0", CultureInfo.InvariantCulture);
			return Count.ToString(CultureInfo.InvariantCulture) + "d" + Sides.ToString(CultureInfo.InvariantCulture) + modifier;
		}
	}
}
