using Microsoft.Xna.Framework;
using System;
using TinyEngine;

namespace SylaTo
{
    /// <summary>
    /// Defines static methods to help working with Room instances.
    /// </summary>
    public static class RoomService
    {
        /// <summary>
        /// Groups together some things inside a room. Only things whose base name or
        /// type name equals `baseName` are grouped together.
        /// </summary>
        /// <param name="room">
        /// The room inside which the grouping must happen.
        /// </param>
        /// <param name="baseName">
        /// The base name or type name of the things to group together.
        /// </param>
        /// <param name="position">
        /// The position around which things will be grouped.
        /// </param>
        /// <param name="radius">
        /// The radius for the grouping.
        /// </param>
        /// <param name="amount">
        /// The number of things will do the grouping.
        /// </param>
        public static void GroupAroundThings(Room room, string baseName, Vector2 position, int radius, int amount)
        {
            if (room == null)
            {
                throw new ArgumentNullException(nameof(room));
            }

            // The count is checked after each item, so with amount 2 the loop stops right after
            // the second match. With fewer matches than amount, all of them move. With a negative
            // amount the count never reaches zero, so every match moves.
            int count = amount;
            for (int i = 0; i < room.Inventory.Count; i++)
            {
                Thing thing = room.Inventory[i];
                if (thing != null)
                {
                    if((thing.BaseName == baseName) || (thing.GetType().Name == baseName))
                    {
                        // Stopping first clears any move target, so the thing stays at its new
                        // random position.
                        thing.StopMoving();
                        thing.Position = GameHelper.Random(position, radius);
                        count--;
                    }
                }

                if (count == 0)
                {
                    break;
                }
            }
        }
    }
}
