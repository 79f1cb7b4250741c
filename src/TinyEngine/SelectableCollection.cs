using System.Collections;
using System.Collections.Generic;

namespace TinyEngine
{
	/// <summary>
	/// A list with a selection cursor. Nothing is selected at first (SelectedIndex -1);
	/// SelectNext and SelectPrevious wrap around.
	/// </summary>
	public sealed class SelectableCollection<T> : IEnumerable<T>
	{
		private readonly List<T> items;

		public SelectableCollection()
		{
			items = new List<T>();
		}

		public SelectableCollection(IEnumerable<T> items)
		{
			this.items = new List<T>(items);
		}

		public T this[int index] => items[index];

		public int Count => items.Count;

		public int SelectedIndex { get; private set; } = -1;

		/// <summary>The selected item, or the default value when nothing is selected.</summary>
		public T SelectedItem => SelectedIndex >= 0 ? items[SelectedIndex] : default;

		public void Add(T item) => items.Add(item);

		public int IndexOf(T item) => items.IndexOf(item);

		/// <summary>Selects the item; an item not in the list clears the selection.</summary>
		public void Select(T item) => SelectedIndex = items.IndexOf(item);

		public void SelectNext()
		{
			if (items.Count > 0)
				SelectedIndex = (SelectedIndex + 1) % items.Count;
		}

		public void SelectPrevious()
		{
			if (items.Count > 0)
				SelectedIndex = SelectedIndex <= 0 ? items.Count - 1 : SelectedIndex - 1;
		}

		public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
