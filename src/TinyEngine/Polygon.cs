using System;
using Microsoft.Xna.Framework;

namespace TinyEngine
{
	/// <summary>
	/// A closed outline (walk areas, colliders, light areas). The optional callback runs whenever
	/// the vertices change.
	/// </summary>
	public sealed class Polygon
	{
		private const float EdgeTolerance = 0.001f;
		private const int RandomPointAttempts = 100;

		private readonly Action onChanged;
		private Vector2[] vertices = GameHelper.EmptyVector2Array;

		/// <summary>A null array gives an empty polygon.</summary>
		public Polygon(Vector2[] vertices)
			: this(vertices, null)
		{
		}

		public Polygon(Vector2[] vertices, Action onChanged)
		{
			if (vertices != null)
				this.vertices = (Vector2[])vertices.Clone();
			this.onChanged = onChanged;
		}

		public Vector2 this[int index] => vertices[index];

		public int VertexCount => vertices.Length;

		/// <summary>True when the polygon has fewer than three vertices and so holds no area.</summary>
		public bool IsEmpty => vertices.Length < 3;

		/// <summary>The smallest whole-pixel rectangle holding every vertex.</summary>
		public Rectangle AsRectangle
		{
			get
			{
				if (vertices.Length == 0)
					return Rectangle.Empty;
				Vector2 min = vertices[0], max = vertices[0];
				foreach (var v in vertices)
				{
					min = Vector2.Min(min, v);
					max = Vector2.Max(max, v);
				}
				int left = (int)Math.Floor(min.X), top = (int)Math.Floor(min.Y);
				return new Rectangle(left, top, (int)Math.Ceiling(max.X) - left, (int)Math.Ceiling(max.Y) - top);
			}
		}

		/// <summary>Gets a copy of the vertices.</summary>
		public Vector2[] GetVertices() => (Vector2[])vertices.Clone();

		public void SetVertices(params Vector2[] vertices)
		{
			this.vertices = vertices == null ? GameHelper.EmptyVector2Array : (Vector2[])vertices.Clone();
			onChanged?.Invoke();
		}

		/// <summary>
		/// Gets whether the point is inside (even-odd rule). With <paramref name="highAccuracy"/> a
		/// point lying on an edge counts as inside; without it only the crossing test decides.
		/// </summary>
		public bool Contains(Vector2 point, bool highAccuracy = true)
		{
			if (IsEmpty)
				return false;

			bool inside = false;
			for (int i = 0, j = vertices.Length - 1; i < vertices.Length; j = i++)
			{
				Vector2 a = vertices[j], b = vertices[i];
				if (highAccuracy && Vector2.DistanceSquared(ClosestPointOnSegment(point, a, b), point) <= EdgeTolerance * EdgeTolerance)
					return true;
				if ((b.Y > point.Y) != (a.Y > point.Y) && point.X < (a.X - b.X) * (point.Y - b.Y) / (a.Y - b.Y) + b.X)
					inside = !inside;
			}
			return inside;
		}

		/// <summary>Returns the point itself when inside, else the closest point on the outline.</summary>
		public Vector2 Clamp(Vector2 point) => Contains(point) ? point : GetClosestPointOnEdge(point);

		public Vector2 GetClosestPointOnEdge(Vector2 point)
		{
			if (vertices.Length == 0)
				return point;

			Vector2 closest = vertices[0];
			float best = float.MaxValue;
			for (int i = 0, j = vertices.Length - 1; i < vertices.Length; j = i++)
			{
				Vector2 candidate = ClosestPointOnSegment(point, vertices[j], vertices[i]);
				float distance = Vector2.DistanceSquared(candidate, point);
				if (distance < best)
				{
					best = distance;
					closest = candidate;
				}
			}
			return closest;
		}

		/// <summary>
		/// Moves every edge outwards by <paramref name="amount"/> (inwards when negative), whatever
		/// the winding of the vertices.
		/// </summary>
		public void Inflate(float amount)
		{
			if (IsEmpty || amount == 0)
				return;

			float orientation = Math.Sign(SignedArea());
			if (orientation == 0)
				return;
			var result = new Vector2[vertices.Length];
			for (int i = 0; i < vertices.Length; i++)
			{
				Vector2 previous = vertices[(i + vertices.Length - 1) % vertices.Length];
				Vector2 current = vertices[i];
				Vector2 next = vertices[(i + 1) % vertices.Length];
				Vector2 n1 = OutwardNormal(previous, current, orientation);
				Vector2 n2 = OutwardNormal(current, next, orientation);
				Vector2 direction = n1 + n2;
				if (direction.LengthSquared() < 1e-6f)
					direction = n1;
				direction.Normalize();
				// Miter length, limited so that a very sharp spike doesn't shoot far away.
				float cos = Math.Max(Vector2.Dot(direction, n1), 0.25f);
				result[i] = current + direction * (amount / cos);
			}
			vertices = result;
			onChanged?.Invoke();
		}

		/// <summary>Gets whether the inner angle at the vertex is greater than 180 degrees.</summary>
		public bool IsVertexConcave(int index)
		{
			Vector2 previous = vertices[(index + vertices.Length - 1) % vertices.Length];
			Vector2 current = vertices[index];
			Vector2 next = vertices[(index + 1) % vertices.Length];
			float cross = Cross(current - previous, next - current);
			return cross != 0 && Math.Sign(cross) != Math.Sign(SignedArea());
		}

		/// <summary>Gets a random point inside the polygon (its first vertex if none is found).</summary>
		public Vector2 RandomPoint()
		{
			if (vertices.Length == 0)
				return Vector2.Zero;

			var bounds = GetBounds();
			for (int attempt = 0; attempt < RandomPointAttempts; attempt++)
			{
				var point = bounds.GetRandomPoint();
				if (Contains(point))
					return point;
			}
			return vertices[0];
		}

		/// <summary>
		/// Gets a random point inside the polygon whose distance from <paramref name="center"/>
		/// lies between the radii; when none is found, the last try clamped to the polygon.
		/// </summary>
		public Vector2 RandomPoint(Vector2 center, float minimumRadius, float maximumRadius)
		{
			Vector2 point = center;
			for (int attempt = 0; attempt < RandomPointAttempts; attempt++)
			{
				float angle = GameHelper.RandomNext(0f, MathHelper.TwoPi);
				point = center + new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * GameHelper.RandomNext(minimumRadius, maximumRadius);
				if (Contains(point))
					return point;
			}
			return Clamp(point);
		}

		private RectangleF GetBounds()
		{
			Vector2 min = vertices[0], max = vertices[0];
			foreach (var v in vertices)
			{
				min = Vector2.Min(min, v);
				max = Vector2.Max(max, v);
			}
			return new RectangleF(min, max - min);
		}

		private float SignedArea()
		{
			float area = 0;
			for (int i = 0, j = vertices.Length - 1; i < vertices.Length; j = i++)
				area += Cross(vertices[j], vertices[i]);
			return area / 2f;
		}

		private static Vector2 OutwardNormal(Vector2 from, Vector2 to, float orientation)
		{
			Vector2 edge = to - from;
			var normal = new Vector2(edge.Y, -edge.X) * orientation;
			if (normal != Vector2.Zero)
				normal.Normalize();
			return normal;
		}

		private static Vector2 ClosestPointOnSegment(Vector2 point, Vector2 a, Vector2 b)
		{
			Vector2 ab = b - a;
			float lengthSquared = ab.LengthSquared();
			if (lengthSquared == 0)
				return a;
			float t = MathHelper.Clamp(Vector2.Dot(point - a, ab) / lengthSquared, 0f, 1f);
			return a + ab * t;
		}

		private static float Cross(Vector2 a, Vector2 b) => a.X * b.Y - a.Y * b.X;
	}
}
