using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SylaTo
{
    /// <summary>
    /// Represents a route a Thing can follow in a room or the world.
    /// </summary>
    public sealed class Route
    {
        private readonly List<Vector2> waypoints;

        /// <summary>
        /// Initializes a new instance of the Route class.
        /// </summary>
        /// <param name="name">
        /// The name of the route.
        /// </param>
        /// <param name="waypoints">
        /// The waypoints of the route.
        /// </param>
        public Route(string name, Vector2[] waypoints)
        {
            if (waypoints == null)
            {
                throw new ArgumentNullException("waypoints");
            }

            if (waypoints.Length == 0)
            {
                throw new ArgumentException("A route requires at least two waypoints.", "waypoints");
            }

            this.Name = name ?? throw new ArgumentNullException("name");
            // The waypoints are copied, so later changes to the caller's array do not affect the
            // route. A single waypoint is accepted.
            this.waypoints = new List<Vector2>(waypoints);
        }

        /// <summary>
        /// Gets the closest waypoint considering a specified position.
        /// </summary>
        /// <param name="position">
        /// A Vector2 instance that represents the position to use to determine the
        /// next waypoint.
        /// </param>
        /// <returns>
        /// A Vector2 instance that represents the next waypoint to reach.
        /// </returns>
        public Vector2 GetClosestWaypoint(Vector2 position)
        {
            // The comparison is strict, so on a tie the earliest waypoint wins. The fallback to
            // position applies only to an empty list, which the constructor prevents.
            float minimum = float.MaxValue;
            Vector2 result = position;

            for (int i = 0; i < waypoints.Count; i++)
            {
                float distance = Vector2.Distance(waypoints[i], position);
                if (distance < minimum)
                {
                    result = waypoints[i];
                    minimum = distance;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the next waypoint to move to considering a specified position.
        /// </summary>
        /// <param name="position">
        /// A Vector2 instance that represents the position to use to determine the
        /// next waypoint.
        /// </param>
        /// <returns>
        /// A Vector2 instance that represents the next waypoint to reach.
        /// </returns>
        public Vector2 GetNextWaypoint(Vector2 position)
        {
            // A one-point route always returns that point.
            if (this.waypoints.Count == 1)
            {
                return this.waypoints[0];
            }

            Vector2 closest = this.GetClosestWaypoint(position);
            // IndexOf returns the first equal vector, so a repeated waypoint always continues from
            // its first occurrence.
            int index = this.waypoints.IndexOf(closest);

            // take next vector position
            index++;
            // The route loops. With 3 waypoints and the closest at index 2, the next is index 0.
            if (index >= this.waypoints.Count)
            {
                // go back to starting waypoint if we reached the limit
                index = 0;
            }

            return this.waypoints[index];
        }

        /// <summary>
        /// Gets the name of the route.
        /// </summary>
        public string Name { get; private set; }
    }
}
