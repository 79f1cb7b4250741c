using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TinyEngine.PathFinding
{
	/// <summary>
	/// A* search over walk nodes, where each node's Links are indices into allNodes.
	/// </summary>
	public static class AStar
	{
		/// <summary>
		/// Calculate the path between two specified nodes
		/// </summary>
		/// <param name="startNode">Path start node</param>
		/// <param name="endNode">Path end node</param>
		/// <param name="allNodes">All available path nodes</param>
		/// <returns>List of nodes that composes the path</returns>
		public static Vector2[] CalculatePath(PathNode startNode, PathNode endNode, List<PathNode> allNodes)
		{
			#region Properties
			if (startNode == null) throw new ArgumentNullException(nameof(startNode));
			if (endNode == null) throw new ArgumentNullException(nameof(endNode));
			if (allNodes == null) throw new ArgumentNullException(nameof(allNodes));
			#endregion

			#region Delegates

			//Returns a value indicating how much is the distance between two given nodes
			float GetDistance(PathNode @as, PathNode by)
			{
				return (@as.Position - by.Position).Length();
			}
			#endregion

			#region Variables
			// Sized to allNodes.Count, the most nodes the open list can hold.
			Heap<PathNode> openList = new Heap<PathNode>(allNodes.Count);
			HashSet<PathNode> closeList = new HashSet<PathNode>();
			bool pathFound = false;
			#endregion

			#region Routine
			// Add the startNode to the OpenList as
			// it's the location where the Hero is.
			openList.Add(startNode);

			// While openList has some nodes, do this.
			while (openList.Count > 0)
			{
				// As the count is bigger than 0, there are available nodes in the openList.

				// Remove from OpenList
				PathNode currentNode = openList.RemoveFirst();

				// If it's the node you want to find, you are done.
				if (currentNode == endNode)
				{
					// Stopping when the end node is removed from the heap, not when it is first
					// reached, leaves its parent chain final.
					pathFound = true;
					break;
				}

				// Add it to the closeList
				closeList.Add(currentNode);

				// Every link must be a valid index into allNodes.
				var links = currentNode.Links;

				// For each link the current node had...
				for (int i = 0; i < links.Count; i++)
				{
					// Get the node that this link references (actual new current node)
					PathNode node = allNodes[links[i]];

					// If the link node is not in the closeList...
					if (!closeList.Contains(node))
					{
						// Calculate gCost (current node gCost + distance between the currentNode and child node)
						float gCost = currentNode.GCost + GetDistance(currentNode, node);

						// A node not yet in the open list always takes this cost, whatever GCost
						// it already holds.
						if (gCost < node.GCost || !openList.Contains(node))
						{
							// Update child node properties
							node.GCost = gCost;
							// HCost is the straight-line distance to the end node.
							node.HCost = GetDistance(node, endNode);
							node.Parent = currentNode;

							if (!openList.Contains(node))
							{
								// Adds to openList
								openList.Add(node);
							}
							else
								openList.UpdateItem(node);
						}
					}
				}
			}

			// If a path was or not found
			if (pathFound)
			{
				// The path is collected in inverted order, so it is reversed below

				// Create a list
				List<Vector2> path = new List<Vector2>();

				// Walk from endNode back through the parents until
				// the startNode is reached.
				for (PathNode current = endNode; current != startNode; current = current.Parent)
					// Create node and set position value
					path.Add(current.Position);

				// The walk stops before startNode, so the path leaves out the start position and
				// ends at endNode's. If both are the same node, the array is empty.
				path.Reverse();

				// return
				return path.ToArray();
			}

			// If path wasn't found, return null
			return null;
			#endregion
		}
	}
}
