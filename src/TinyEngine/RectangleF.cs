/*
 * Float rectangle with public fields, from which Right, Bottom and Center are computed on each
 * read. The instance Inflate and Offset change the value in place, while the static Inflate,
 * Intersect and Union return new values. A Rectangle converts implicitly, and equality compares
 * the four floats exactly.
 */
using System;
using Microsoft.Xna.Framework;

namespace TinyEngine
{
	/// <summary>
	/// A rectangle with float coordinates. Like <see cref="Rectangle"/>, Right and Bottom are
	/// exclusive: Contains holds for X &lt;= x &lt; Right.
	/// </summary>
	public struct RectangleF : IEquatable<RectangleF>
	{
		/// <summary>
		/// All fields are zero, so IsEmpty is true and Union ignores it.
		/// </summary>
		public static readonly RectangleF Empty = new RectangleF();

		public float X;
		public float Y;
		public float Width;
		public float Height;

		public RectangleF(float x, float y, float width, float height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public RectangleF(Vector2 location, Vector2 size)
			: this(location.X, location.Y, size.X, size.Y)
		{
		}

		public float Left => X;
		public float Top => Y;
		/// <summary>
		/// With a negative Width, Right lies left of X, so Contains is false for every x.
		/// </summary>
		public float Right => X + Width;
		public float Bottom => Y + Height;
		public Vector2 Center => new Vector2(X + Width / 2f, Y + Height / 2f);

		/// <summary>True when the width or the height is zero or less.</summary>
		public bool IsEmpty => Width <= 0 || Height <= 0;

		public Vector2 Location
		{
			get => new Vector2(X, Y);
			set { X = value.X; Y = value.Y; }
		}

		public Vector2 Size
		{
			get => new Vector2(Width, Height);
			set { Width = value.X; Height = value.Y; }
		}

		/// <summary>
		/// Half-open on the far edges: for X 0 and Width 10, x 9.99 is inside and x 10 is not.
		/// </summary>
		public bool Contains(float x, float y) => X <= x && x < Right && Y <= y && y < Bottom;

		public bool Contains(Vector2 point) => Contains(point.X, point.Y);

		/// <summary>
		/// Edges may coincide, so a rectangle contains itself.
		/// </summary>
		public bool Contains(RectangleF value) =>
			X <= value.X && value.Right <= Right && Y <= value.Y && value.Bottom <= Bottom;

		/// <summary>
		/// Strict comparisons: (0, 0, 10, 10) and (10, 0, 5, 5) share an edge but don't intersect.
		/// </summary>
		public bool Intersects(RectangleF value) =>
			value.Left < Right && Left < value.Right && value.Top < Bottom && Top < value.Bottom;

		/// <summary>Grows the rectangle by the amounts on each side (shrinks for negative amounts).</summary>
		public void Inflate(float horizontalAmount, float verticalAmount)
		{
			// Inflate(2, 3) on (0, 0, 10, 10) gives (-2, -3, 14, 16), keeping the centre in place.
			X -= horizontalAmount;
			Y -= verticalAmount;
			Width += horizontalAmount * 2;
			Height += verticalAmount * 2;
		}

		public void Offset(float offsetX, float offsetY)
		{
			X += offsetX;
			Y += offsetY;
		}

		public void Offset(Vector2 amount) => Offset(amount.X, amount.Y);

		/// <summary>
		/// Gets the point of the rectangle named by <paramref name="point"/>, moved by the offset.
		/// </summary>
		public Vector2 GetPoint(RectanglePoint point, float offsetX, float offsetY = 0)
		{
			float x, y;
			switch (point)
			{
				case RectanglePoint.LeftTop: case RectanglePoint.Left: case RectanglePoint.LeftBottom:
					x = X;
					break;
				case RectanglePoint.RightTop: case RectanglePoint.Right: case RectanglePoint.RightBottom:
					x = Right;
					break;
				// Any other value, such as Top or Bottom, takes the horizontal centre.
				default:
					x = X + Width / 2f;
					break;
			}
			switch (point)
			{
				case RectanglePoint.LeftTop: case RectanglePoint.Top: case RectanglePoint.RightTop:
					y = Y;
					break;
				case RectanglePoint.LeftBottom: case RectanglePoint.Bottom: case RectanglePoint.RightBottom:
					y = Bottom;
					break;
				default:
					y = Y + Height / 2f;
					break;
			}
			// Offsets are added after the point is picked, so they work the same for every
			// RectanglePoint.
			return new Vector2(x + offsetX, y + offsetY);
		}

		public Vector2 GetPoint(RectanglePoint point, Vector2 offset) => GetPoint(point, offset.X, offset.Y);

		public Vector2 GetPoint(RectanglePoint point) => GetPoint(point, 0, 0);

		/// <summary>Gets a random point inside the rectangle.</summary>
		public Vector2 GetRandomPoint() =>
			new Vector2(X + GameHelper.RandomNext(0f, Width), Y + GameHelper.RandomNext(0f, Height));

		/// <summary>Gets the four corners: left-top, right-top, right-bottom, left-bottom.</summary>
		public Vector2[] GetVertices() => new[]
		{
			new Vector2(X, Y), new Vector2(Right, Y), new Vector2(Right, Bottom), new Vector2(X, Bottom),
		};

		/// <summary>
		/// The casts truncate toward zero: X -1.5 becomes -1 and Width 2.7 becomes 2.
		/// </summary>
		public Rectangle ToRectangle() => new Rectangle((int)X, (int)Y, (int)Width, (int)Height);

		public static RectangleF Inflate(RectangleF value, float horizontalAmount, float verticalAmount)
		{
			// The struct was passed by value, so the caller's rectangle is left unchanged.
			value.Inflate(horizontalAmount, verticalAmount);
			return value;
		}

		/// <summary>The overlapping area, or <see cref="Empty"/> when the two don't intersect.</summary>
		public static RectangleF Intersect(RectangleF value1, RectangleF value2)
		{
			if (!value1.Intersects(value2))
				return Empty;
			float left = Math.Max(value1.X, value2.X);
			float top = Math.Max(value1.Y, value2.Y);
			// (0, 0, 10, 10) and (5, 5, 10, 10) give (5, 5, 5, 5).
			return new RectangleF(left, top, Math.Min(value1.Right, value2.Right) - left, Math.Min(value1.Bottom, value2.Bottom) - top);
		}

		/// <summary>The smallest rectangle holding both; an empty rectangle adds nothing.</summary>
		public static RectangleF Union(RectangleF value1, RectangleF value2)
		{
			// A zero-size rectangle is skipped wherever it lies, so its location doesn't stretch
			// the result.
			if (value1.IsEmpty)
				return value2;
			if (value2.IsEmpty)
				return value1;
			float left = Math.Min(value1.X, value2.X);
			float top = Math.Min(value1.Y, value2.Y);
			// (0, 0, 2, 2) and (5, 5, 1, 1) give (0, 0, 6, 6).
			return new RectangleF(left, top, Math.Max(value1.Right, value2.Right) - left, Math.Max(value1.Bottom, value2.Bottom) - top);
		}

		public static implicit operator RectangleF(Rectangle value) => new RectangleF(value.X, value.Y, value.Width, value.Height);

		public static bool operator ==(RectangleF a, RectangleF b) => a.Equals(b);

		public static bool operator !=(RectangleF a, RectangleF b) => !a.Equals(b);

		/// <summary>
		/// Exact float comparison: values that differ only by rounding error are not equal, and
		/// GetHashCode uses the same four fields.
		/// </summary>
		public bool Equals(RectangleF other) => X == other.X && Y == other.Y && Width == other.Width && Height == other.Height;

		public override bool Equals(object obj) => obj is RectangleF other && Equals(other);

		public override int GetHashCode() => HashCode.Combine(X, Y, Width, Height);

		public override string ToString() => $"{{X:{X} Y:{Y} Width:{Width} Height:{Height}}}";
	}
}
