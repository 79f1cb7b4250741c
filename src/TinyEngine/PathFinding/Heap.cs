/*
 * Array-backed min-heap of the size given at construction. Add puts an item last and sifts it up,
 * and RemoveFirst moves the last item to the root and sifts it down. Swap keeps each item's
 * HeapIndex equal to its slot, so Contains and UpdateItem need no search.
 */
using System;

namespace TinyEngine.PathFinding
{
	/// <summary>
	/// A binary min-heap of fixed capacity: RemoveFirst gives the smallest item by CompareTo.
	/// Each item keeps its own position in <see cref="IHeapItem{T}.HeapIndex"/>.
	/// </summary>
	public sealed class Heap<T> where T : class, IHeapItem<T>
	{
		private readonly T[] items;

		public Heap(int maxSize)
		{
			items = new T[maxSize];
		}

		public int Count { get; private set; }

		public void Add(T item)
		{
			if (Count == items.Length)
				throw new InvalidOperationException("The heap is full.");
			// SortUp reads HeapIndex, so it is set before the call.
			item.HeapIndex = Count;
			items[Count++] = item;
			SortUp(item);
		}

		public T RemoveFirst()
		{
			if (Count == 0)
				throw new InvalidOperationException("The heap is empty.");
			T first = items[0];
			Count--;
			if (Count > 0)
			{
				items[0] = items[Count];
				items[0].HeapIndex = 0;
				items[Count] = null;
				SortDown(items[0]);
			}
			else
			{
				items[0] = null;
			}
			return first;
		}

		public bool Contains(T item)
		{
			int index = item.HeapIndex;
			// The reference check matters because HeapIndex outlives removal: a removed item may
			// still hold 0, the slot of the current root.
			return index >= 0 && index < Count && ReferenceEquals(items[index], item);
		}

		/// <summary>Moves an item up after its cost decreased.</summary>
		public void UpdateItem(T item)
		{
			SortUp(item);
		}

		private void SortUp(T item)
		{
			while (item.HeapIndex > 0)
			{
				// The parent of slot i is (i - 1) / 2, so slot 4 has parent 1.
				T parent = items[(item.HeapIndex - 1) / 2];
				if (item.CompareTo(parent) >= 0)
					break;
				Swap(item, parent);
			}
		}

		private void SortDown(T item)
		{
			while (true)
			{
				int left = item.HeapIndex * 2 + 1;
				if (left >= Count)
					return;
				int smallest = left;
				if (left + 1 < Count && items[left + 1].CompareTo(items[left]) < 0)
					smallest = left + 1;
				if (items[smallest].CompareTo(item) >= 0)
					return;
				Swap(item, items[smallest]);
			}
		}

		private void Swap(T a, T b)
		{
			items[a.HeapIndex] = b;
			items[b.HeapIndex] = a;
			int index = a.HeapIndex;
			a.HeapIndex = b.HeapIndex;
			b.HeapIndex = index;
		}
	}
}
