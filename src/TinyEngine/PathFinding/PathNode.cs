using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TinyEngine.PathFinding
{
	/// <summary>
	/// A node of the A* graph. Nodes compare by FCost, then by HCost, so the heap gives the most
	/// promising node first.
	/// </summary>
	public sealed class PathNode : IPoolable, IHeapItem<PathNode>
	{
		public Vector2 Position { get; set; }

		/// <summary>Indices of the linked nodes in the node list of the search.</summary>
		public List<int> Links { get; } = new List<int>();

		public PathNode Parent { get; set; }

		/// <summary>Cost of the path from the start node.</summary>
		public float GCost { get; set; }

		/// <summary>Estimated cost to the end node.</summary>
		public float HCost { get; set; }

		public float FCost => GCost + HCost;

		public int HeapIndex { get; set; }

		public bool IsReusable => true;

		public int CompareTo(PathNode other)
		{
			int result = FCost.CompareTo(other.FCost);
			return result != 0 ? result : HCost.CompareTo(other.HCost);
		}

		public void ResetForReuse()
		{
			Position = Vector2.Zero;
			Links.Clear();
			Parent = null;
			GCost = 0;
			HCost = 0;
			HeapIndex = 0;
		}
	}
}
