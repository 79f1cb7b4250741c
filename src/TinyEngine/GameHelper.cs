using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TinyEngine
{
	/// <summary>
	/// Random numbers and small math helpers. Integer random ranges include both bounds; float
	/// ranges include the minimum only.
	/// </summary>
	public static class GameHelper
	{
		private static readonly Random random = new Random();

		/// <summary>An empty array, shared to avoid allocations.</summary>
		public static readonly Vector2[] EmptyVector2Array = new Vector2[0];

		#region Random

		/// <summary>Gets a random integer from 0 to <paramref name="maxValue"/>, both included.</summary>
		public static int RandomNext(int maxValue) => RandomNext(0, maxValue);

		/// <summary>Gets a random integer from <paramref name="minValue"/> to <paramref name="maxValue"/>, both included.</summary>
		public static int RandomNext(int minValue, int maxValue) => random.Next(minValue, maxValue + 1);

		/// <summary>Gets a random float from 0 (included) to <paramref name="maxValue"/>.</summary>
		public static float RandomNext(float maxValue) => RandomNext(0f, maxValue);

		/// <summary>Gets a random float from <paramref name="minValue"/> (included) to <paramref name="maxValue"/>.</summary>
		public static float RandomNext(float minValue, float maxValue) =>
			minValue + (float)random.NextDouble() * (maxValue - minValue);

		/// <summary>Gets a random double from <paramref name="minValue"/> (included) to <paramref name="maxValue"/>.</summary>
		public static double RandomNext(double minValue, double maxValue) =>
			minValue + random.NextDouble() * (maxValue - minValue);

		/// <summary>Gets a random point at most <paramref name="radius"/> away from the position.</summary>
		public static Vector2 Random(Vector2 position, int radius) => Random(position, 0, radius);

		/// <summary>Gets a random point whose distance from the position lies between the radii.</summary>
		public static Vector2 Random(Vector2 position, int minimumRadius, int maximumRadius)
		{
			float angle = RandomNext(0f, MathHelper.TwoPi);
			float distance = RandomNext((float)minimumRadius, maximumRadius);
			return position + new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * distance;
		}

		public static Vector2 Random(Vector2 position, Int32Range radius) => Random(position, radius.Minimum, radius.Maximum);

		public static int RandomIndex(Array array) => random.Next(array.Length);

		public static T GetRandomElement<T>(this IList<T> list) => list[random.Next(list.Count)];

		/// <summary>Shuffles the list in place (Fisher-Yates).</summary>
		public static void Shuffle<T>(IList<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = random.Next(i + 1);
				T item = list[i];
				list[i] = list[j];
				list[j] = item;
			}
		}

		#endregion Random

		#region Math

		/// <summary>Gets whether the value lies between the bounds, both included.</summary>
		public static bool IsBetween(this int value, int minimum, int maximum) => value >= minimum && value <= maximum;

		/// <summary>Gets whether the value lies between the bounds, both included.</summary>
		public static bool IsBetween(this float value, float minimum, float maximum) => value >= minimum && value <= maximum;

		/// <summary>Gets whether the value is a whole odd number.</summary>
		public static bool IsOddNumber(float value) => Math.Abs(value % 2) == 1;

		/// <summary>Brings an angle in degrees into the range [0, 360).</summary>
		public static float NormalizeAngle(float degrees)
		{
			degrees %= 360f;
			return degrees < 0 ? degrees + 360f : degrees;
		}

		public static float Round(this float value, int decimals = 0) => (float)Math.Round(value, decimals);

		public static Vector2 Round(this Vector2 value, int decimals = 0) => new Vector2(Round(value.X, decimals), Round(value.Y, decimals));

		/// <summary>Gets the row and column of an index in a grid with the specified number of columns.</summary>
		public static void GetRowCol(int index, int columns, out int row, out int column)
		{
			row = index / columns;
			column = index % columns;
		}

		public static int GetIndexFromRowCol(int row, int column, int columns) => row * columns + column;

		/// <summary>
		/// Gets whether the segment from start to end crosses no edge of the polygon, and its middle
		/// lies on the same side of the outline as its start (inside a walk area, outside a collider).
		/// </summary>
		public static bool InLineOfSight(Vector2 start, Vector2 end, Polygon polygon)
		{
			int count = polygon.VertexCount;
			if (count < 3)
				return true;

			for (int i = 0, j = count - 1; i < count; j = i++)
			{
				if (SegmentsCross(start, end, polygon[j], polygon[i]))
					return false;
			}

			return polygon.Contains((start + end) / 2f) == polygon.Contains(start);
		}

		// True when the segments properly cross; touching at an end point doesn't count.
		private static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
		{
			float d1 = Cross(d - c, a - c);
			float d2 = Cross(d - c, b - c);
			float d3 = Cross(b - a, c - a);
			float d4 = Cross(b - a, d - a);
			return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
		}

		private static float Cross(Vector2 a, Vector2 b) => a.X * b.Y - a.Y * b.X;

		#endregion Math

		#region Text

		/// <summary>
		/// Writes to the console every character of the texts that the font can't draw. With
		/// <paramref name="checkCasing"/> the upper and lower case forms are checked too, as text
		/// may be shown with another <see cref="CharacterCasing"/>.
		/// </summary>
		public static void CheckCharacters(SpriteFont font, IEnumerable<string> texts, bool checkCasing)
		{
			var missing = new SortedSet<char>();
			foreach (var text in texts)
			{
				if (text == null)
					continue;
				var forms = checkCasing ? new[] { text, text.ToUpperInvariant(), text.ToLowerInvariant() } : new[] { text };
				foreach (var form in forms)
				{
					foreach (var c in form)
					{
						if (!char.IsControl(c) && !font.Characters.Contains(c))
							missing.Add(c);
					}
				}
			}

			if (missing.Count > 0)
				Console.WriteLine("[GameHelper] CheckCharacters - Missing characters: " + string.Concat(missing));
		}

		/// <summary>Parses the "r,g,b,a" form written by <see cref="ColorAdjustmentRatio.ToString"/>.</summary>
		public static bool TryParseColorAdjustmentRatio(string value, out ColorAdjustmentRatio result)
		{
			result = null;
			var parts = value?.Split(',');
			if (parts == null || parts.Length != 4)
				return false;

			var numbers = new float[4];
			for (int i = 0; i < 4; i++)
			{
				if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]))
					return false;
			}

			result = new ColorAdjustmentRatio { R = numbers[0], G = numbers[1], B = numbers[2], A = numbers[3] };
			return true;
		}

		#endregion Text
	}
}
