using System;
using System.Collections.ObjectModel;

namespace TinyEngine
{
    /// <summary>
    /// Represents a collection of achievements.
    /// </summary>
    public sealed class AchievementCollection : Collection<Achievement>
    {
        /// <summary>
        /// Runs for both inserts and replacements, so null items and repeated Ids are rejected
        /// however an item arrives.
        /// </summary>
        private void CheckItem(Achievement item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            // Ids are matched with ==, an ordinal and case-sensitive comparison, so "Win" and
            // "win" are different achievements.
            if (Contains(item.Id)) throw new ArgumentException("An achievement with the same Id already exist.", nameof(item));
        }

        /// <summary>
        /// Inserts an element into the collection at the specified index.
        /// </summary>
        protected override void InsertItem(int index, Achievement item)
        {
            CheckItem(item);
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        protected override void SetItem(int index, Achievement item)
        {
            if (item == null || this[index].Id != item.Id) CheckItem(item);
            base.SetItem(index, item);
        }

        /// <summary>
        /// Adds a new achievement to the collection with the specified Id and score.
        /// </summary>
        /// <param name="id">The unique achievement identifier.</param>
        /// <param name="points">The achievement score.</param>
        /// <returns>An Achievement object with the specified arguments.</returns>
        public Achievement Add(string id, int points)
        {
            // The achievement is built first, so an invalid id or points value throws before the
            // collection is touched. base.Add still passes through InsertItem and its duplicate
            // check.
            var item = new Achievement(id, points);
            base.Add(item);
            return item;
        }

        /// <summary>
        /// Gets a boolean value indicating whether an achievement with the specified Id exist in the collection.
        /// </summary>
        /// <param name="id">The id of the achievement.</param>
        public bool Contains(string id)
        {
            return GetAchievement(id) != null;
        }

        /// <summary>
        /// Gets an achievement with the specified Id.
        /// </summary>
        /// <param name="id">The unique achievement identifier.</param>
        /// <returns>The found achievement or null.</returns>
        public Achievement GetAchievement(string id)
        {
            // A linear scan over all items. A null id finds nothing, because the Achievement
            // constructor rejects null ids.
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Id == id) return this[i];
            }
            return null;
        }
    }
}
