/*
 * Heap item: comparable to its own type, with a settable integer heap index.
 */
using System;

namespace TinyEngine.PathFinding
{
	public interface IHeapItem<T> : IComparable<T>
	{
		int HeapIndex { get; set; }
	}
}
