using System;
using System.Collections;
using System.Collections.Generic;
using TinyEngine;

namespace SylaTo
{
    /// <summary>
    /// Represents a collection of things.
    /// </summary>
    public sealed class ThingCollection : ICollection<Thing>
    {
        /// <summary>
        /// Called after the thing is stored and its parent is set.
        /// </summary>
        private readonly Action<Thing> onAdd;
        private readonly Action<Thing> onRemove;
        private readonly List<Thing> things = new List<Thing>();
        /// <summary>
        /// Sets the parent of a thing without adding it to this collection again; Insert relies on
        /// this to avoid recursion.
        /// </summary>
        private readonly ParentPropertySetter parentPropertySetter;

        /// <summary>
        /// Initializes a new instance of the <see cref="ThingCollection"/> class.
        /// </summary>
        /// <param name="owner">The container of this collection.</param>
        /// <param name="parentPropertySetter">
        /// The delegate used to assign a parent property - make sure it doesn't
        /// attempt to add this entry to this collection a second time.
        /// See implicit requirement in <see cref="Insert"/>.
        /// </param>
        /// <param name="onAdd">Invoked when adding. Make sure <see cref="Contains"/> returns the expected result.</param>
        /// <param name="onRemove">Invoked after removing the thing.</param>
        internal ThingCollection(Entity owner, ParentPropertySetter parentPropertySetter, Action<Thing> onAdd, Action<Thing> onRemove)
        {
            Owner = owner ?? throw new ArgumentNullException(nameof(owner));
            this.parentPropertySetter = parentPropertySetter ?? throw new ArgumentNullException(nameof(parentPropertySetter));
            this.onAdd = onAdd;
            this.onRemove = onRemove;
        }

        IEnumerator<Thing> IEnumerable<Thing>.GetEnumerator() => things.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => things.GetEnumerator();

        bool ICollection<Thing>.IsReadOnly => false;

        private T FindCore<T>(int startIndex, SearchDirection searchDirection, bool allowCycle, Predicate<T> predicate)
            where T : Thing
        {
            // With a cycle allowed, the loop counter still limits the search to one visit per
            // entry.
            for (int i = 0; i < things.Count; i++)
            {
                // A startIndex outside 0..Count-1 throws here; FindLast on an empty collection
                // passes -1, so this only happens when the list is empty or the index is wrong.
                if (things[startIndex] is T thing)
                {
                    if (predicate == null || predicate(thing))
                    {
                        return thing;
                    }
                }
                if (searchDirection == SearchDirection.Forward)
                {
                    startIndex++;
                    if (startIndex == Count)
                    {
                        if (!allowCycle)
                        {
                            break;
                        }
                        startIndex = 0;
                    }
                }
                else
                {
                    startIndex--;
                    if (startIndex == -1)
                    {
                        if (!allowCycle)
                        {
                            break;
                        }
                        startIndex = Count - 1;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// See <see cref="ICollection{Thing}.Add"/>.
        /// </summary>
        public void Add(Thing item)
        {
            // Adding a thing that is already present does nothing, so its position does not
            // change.
            Insert(Count, item);
        }

        /// <summary>
        /// See <see cref="ICollection{Thing}.Clear"/>.
        /// </summary>
        public void Clear()
        {
            // Each removal goes through Remove so parents are cleared and onRemove runs for every
            // item.
            while (things.Count > 0)
            {
                Remove(things[0]);
            }
        }

        /// <summary>
        /// See <see cref="ICollection{Thing}.Contains"/>.
        /// </summary>
        public bool Contains(Thing item) => things.Contains(item);

        /// <summary>
        /// See <see cref="ICollection{Thing}.CopyTo"/>.
        /// </summary>
        public void CopyTo(Thing[] array, int arrayIndex) => things.CopyTo(array, arrayIndex);

        /// <summary>
        /// See <see cref="ICollection{Thing}.Count"/>.
        /// </summary>
        public int Count => things.Count;

        /// <summary>
        /// Finds the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>A thing whose name is the specified name, or <see langword="null"/> if not found.</returns>
        public Thing Find(string name)
        {
            for (int i = 0; i < things.Count; i++)
            {
                if (things[i].Name == name)
                {
                    return things[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a thing moving forward.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>The thing that was found, or <see langword="null"/>.</returns>
        public T FindFirst<T>() where T : Thing
        {
            return FindCore<T>(0, SearchDirection.Forward, false, null);
        }

        /// <summary>
        /// Finds a thing moving forward.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="predicate"></param>
        /// <returns>The thing that was found, or <see langword="null"/>.</returns>
        public T FindFirst<T>(Predicate<T> predicate) where T : Thing
        {
            return FindCore(0, SearchDirection.Forward, false, predicate);
        }

        /// <summary>
        /// Finds a thing moving forward.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="startIndex"></param>
        /// <param name="allowCycle"></param>
        /// <param name="predicate"></param>
        /// <returns>The thing that was found, or <see langword="null"/>.</returns>
        public T FindFirst<T>(int startIndex, bool allowCycle, Predicate<T> predicate) where T : Thing
        {
            return FindCore(startIndex, SearchDirection.Forward, allowCycle, predicate);
        }

        /// <summary>
        /// Finds a thing moving backward.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>The thing that was found, or <see langword="null"/>.</returns>
        public T FindLast<T>() where T : Thing
        {
            return FindCore<T>(Count - 1, SearchDirection.Backward, false, null);
        }

        /// <summary>
        /// Finds a thing moving backward.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="predicate"></param>
        /// <returns>The thing that was found, or <see langword="null"/>.</returns>
        public T FindLast<T>(Predicate<T> predicate) where T : Thing
        {
            return FindCore<T>(Count - 1, SearchDirection.Backward, false, predicate);
        }

        /// <summary>
        /// Finds a thing moving backward.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="startIndex"></param>
        /// <param name="allowCycle"></param>
        /// <param name="predicate"></param>
        public T FindLast<T>(int startIndex, bool allowCycle, Predicate<T> predicate) where T : Thing
        {
            return FindCore<T>(startIndex, SearchDirection.Backward, allowCycle, predicate);
        }

        /// <summary>
        /// Find the first thing whose base name equals the specified one or whose instance begins with the base name.
        /// </summary>
        /// <param name="baseName">The name to find.</param>
        /// <returns>A thing, or <see langword="null"/> if not found.</returns>
        public Thing FindFirstStaticOrDynamic(string baseName)
        {
            for (int i = 0; i < things.Count; i++)
            {
                // A thing with a null Name throws on StartsWith unless the exact-name test above
                // matched first.
                if (things[i].Name == baseName)
                {
                    return things[i];
                }
                // Names of dynamic instances start with the base name and then "*", so "key"
                // matches "key*2" but not "keys".
                if (things[i].Name.StartsWith(baseName + "*", StringComparison.Ordinal))
                {
                    return things[i];
                }
            }

            return null;
        }

        public Thing this[int index] => things[index];

        /// <summary>
        /// Returns the zero-based index of the first occurrence of the specified value in this collection.
        /// The value parameter can be null for reference types.
        /// </summary>
        /// <param name="thing">The thing to look for in the collection.</param>
        /// <returns>
        /// The zero-based index of the first occurrence of value within the entire collection,
        /// if found; otherwise, –1.
        /// </returns>
        public int IndexOf(Thing thing) => things.IndexOf(thing);

        /// <summary>
        /// Inserts the specified thing into this collection.
        /// </summary>
        /// <param name="index">The zero-based index at which thing should be inserted.</param>
        /// <param name="thing">The thing to be added.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="thing"/> is <see langword="null"/>.
        /// </exception>
        public void Insert(int index, Thing thing)
        {
            if (thing == null) throw new ArgumentNullException(nameof(thing));
            // Things already in this collection are skipped, so setting the parent, which may call
            // Insert again, ends here.
            if (Contains(thing))
            {
                return;
            }

            // The thing is taken from its old container first, so it belongs to only one
            // collection at a time.
            thing.Parent?.Inventory.Remove(thing);

            // Prevent infinite loops by not assigning the thing's parent property
            // before adding it and by assigning the parent property afterwards.
            things.Insert(index, thing);
            // The parent is set only after the thing is in the list, so any call back into Insert
            // sees Contains as true.
            parentPropertySetter(thing, Owner);
            onAdd?.Invoke(thing);
        }

        /// <summary>
        /// Gets the owner of this container.
        /// </summary>
        public Entity Owner
        {
            get;
            private set;
        }

        /// <summary>
        /// Removes the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>true if item was successfully removed from the Collection&lt;T&gt;; otherwise, false.</returns>
        public bool Remove(Thing item)
        {
            // The parent is cleared only when the item was present, so removing a stranger leaves
            // its parent alone.
            if (item != null && things.Remove(item))
            {
                parentPropertySetter(item, null);
                onRemove?.Invoke(item);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sorts the contents of this instance using a comparer.
        /// </summary>
        /// <param name="comparer">The comparer.</param>
        public void Sort(IComparer<Thing> comparer) => things.Sort(comparer);

        /// <summary>
        /// Creates an array out of this instance.
        /// </summary>
        public Thing[] ToArray() => things.ToArray();
    }
}
