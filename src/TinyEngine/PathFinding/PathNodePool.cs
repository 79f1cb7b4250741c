using Microsoft.Xna.Framework;

namespace TinyEngine.PathFinding
{
	/// <summary>
	/// Improve performance by pooling <see cref="PathNode"/> instances.
	/// </summary>
	public sealed class PathNodePool : ObjectPool<PathNode>
	{
		/// <summary>
		/// Gets the instance of the <see cref="PathNodePool"/>
		/// </summary>
		public static PathNodePool Instance { get; } = new PathNodePool();

		/// <summary>
		/// Pops a <see cref="PathNode"/>. If there is none in pool, returns a new <see cref="PathNode"/>.
		/// </summary>
		/// <param name="value">The vector value.</param>
		/// <returns>The current kept <see cref="PathNode"/>.</returns>
		public PathNode Pop(Vector2 value)
		{
			// Get item
			PathNode item = Pop();

			// Set coordinates in PathNode
			item.Position = value;

			// Return item
			return item;
		}
	}
}
