using System;

namespace TinyEngine
{
    /// <summary>
    /// General purpose class that model an achievement that can be used with Steamworks or others.
    /// </summary>
    public sealed class Achievement
    {
        /// <summary>
        /// The id must contain a character other than whitespace, and points must be positive.
        /// Invalid input throws before any property is set.
        /// </summary>
        public Achievement(string id, int points)
        {
            if (string.IsNullOrWhiteSpace(id)) throw new ArgumentException("The achievement Id cannot be null, empty or contain whitespaces only.", nameof(id));
            if (points <= 0) throw new ArgumentOutOfRangeException(nameof(points), "Points must be greater than zero.");
            // The id is fixed after construction. AchievementCollection matches it with ==, which
            // compares ordinally and is case-sensitive.
            Id = id;
            Points = points;
        }

        /// <summary>
        /// Gets unique achievement Id.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Gets or sets a boolean value indicating whether the achievement has been achieved by the user.
        /// </summary>
        public bool IsAchieved { get; set; }

        /// <summary>
        /// Gets the achievement score.
        /// </summary>
        public int Points { get; private set; }
    }
}
