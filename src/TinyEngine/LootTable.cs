/*
 * Registers named loot tables through a static build sequence and picks an entry from a table by
 * weighted random choice. BeginTable opens a new table as the active one, AddLoot appends entries
 * to it, and EndDefinition stores it under its name. EndDefinition also clears the active slot so
 * that another table can begin. Roll then works on a finished table's own list.
 */
using System;
using System.Collections.Generic;

namespace TinyEngine
{
    public sealed class LootTable
    {
        private static LootTable activeTable;

        private static readonly Dictionary<string, LootTable> tables = new Dictionary<string, LootTable>();

        private readonly List<Loot> lootList = new List<Loot>();

        private LootTable(string name)
        {
            Name = name;
        }

        public static void AddLoot(Loot loot)
        {
            // Entries can only be added between BeginTable and EndDefinition, while a table is
            // active.
            if (activeTable == null)
            {
                throw new InvalidOperationException("BeginDefinition must be called first.");
            }

            activeTable.lootList.Add(loot);
        }

        public static void BeginTable(string name)
        {
            if (activeTable != null)
            {
                throw new InvalidOperationException("BeginDefinition cannot be called again until EndDefinition has been successfully called.");
            }

            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("A name is required for the table.", "name");
            }

            // Only finished tables are in the dictionary, so this catches a name already ended; a
            // null tableName would make the lookup throw, which the whitespace check above
            // prevents.
            if (GetTable(name) != null)
            {
                throw new ArgumentException("Duplicated table name.", "name");
            }

            activeTable = new LootTable(name);
        }

        public static void EndDefinition()
        {
            tables[activeTable.Name] = activeTable;
            activeTable = null;
        }

        public static LootTable GetTable(string tableName)
        {
            return !tables.TryGetValue(tableName, out LootTable table) ? null : table;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Lays the weights end to end: each entry gets the span location+1 to newLocation, so
        /// weights 3, 5 and 2 give spans 1–3, 4–8 and 9–10 over a total of 10. The roll is drawn
        /// from 1 to totalWeight. The first span that GameHelper.IsBetween matches wins, so a roll
        /// of 6 returns the second entry.
        /// </summary>
        public Loot Roll()
        {
            int totalWeight = 0;
            for (int i = 0; i < lootList.Count; i++)
            {
                totalWeight += lootList[i].Weight;
            }

            List<Tuple<Loot, int, int>> weightModifiers = new List<Tuple<Loot, int, int>>();
            int location = 0;
            for (int i = 0; i < lootList.Count; i++)
            {
                int newLocation = location + lootList[i].Weight;
                weightModifiers.Add(new Tuple<Loot, int, int>(lootList[i], location + 1, newLocation));
                location = newLocation;
            }

            int roll = GameHelper.RandomNext(1, totalWeight);
            for (int i = 0; i < weightModifiers.Count; i++)
            {
                if (GameHelper.IsBetween(roll, weightModifiers[i].Item2, weightModifiers[i].Item3))
                {
                    return weightModifiers[i].Item1;
                }
            }

            return null;
        }
    }
}
