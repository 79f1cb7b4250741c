/*
 * Wraps a list of areas for lookup by name or by point. Each Contains overload is a non-null test
 * on the matching Find, and the point overloads funnel into Find(Vector2, Predicate). Every search
 * is a linear scan that returns the first hit in list order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;

namespace SylaTo
{
	public class AreaReadOnlyCollection<T> : ReadOnlyCollection<T> where T : Area
	{
		public AreaReadOnlyCollection(IList<T> list) : base(list) { }

		public bool Contains(string name)
		{
			return Find(name) != null;
		}

		public bool Contains(float x, float y)
		{
			return Find(x, y) != null;
		}

		public bool Contains(Vector2 position)
		{
			return Find(position) != null;
		}

		public T Find(string name)
		{
			// String == compares ordinally and case-sensitively, so "Door" does not match "door".
			for (int i = 0; i < Count; i++)
				if (this[i].Name == name)
					return this[i];
			return null;
		}

		public T Find(float x, float y)
		{
			return Find(x, y, null);
		}

		public T Find(float x, float y, Predicate<T> predicate)
		{
			return Find(new Vector2(x, y), predicate);
		}

		public T Find(Vector2 position)
		{
			return Find(position, null);
		}

		public T Find(Vector2 position, Predicate<T> predicate)
		{
			// The predicate runs only on areas whose polygon holds the point, and a null predicate
			// accepts the first such area.
			for (int i = 0; i < Count; i++)
				if (this[i].Polygon.Contains(position))
					if (predicate == null || predicate(this[i]))
						return this[i];
			return null;
		}
	}
}
