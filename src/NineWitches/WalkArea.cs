using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using SylaTo;
using TinyEngine;
using TinyEngine.PathFinding;

namespace NineWitches
{
  /// <summary>
  /// Represents an area that can be occupied by <see cref="Thing25D"/>s.
  /// </summary>
  public sealed class WalkArea : Area
  {
    /// <summary>
    /// These are the colliders added to this area by name; obstacles from the location's inventory
    /// are gathered again on each query and never stored here.
    /// </summary>
    readonly List<Collider> colliders = new List<Collider>();

    /// <summary>
    /// The three find-path lists are reused by every FindPath call to avoid allocating each time,
    /// so FindPath is not reentrant.
    /// </summary>
    readonly Polygon deflatedPolygon;
    readonly List<Collider> findPathColliders = new List<Collider>();
    readonly List<PathNode> findPathNodes = new List<PathNode>();
    readonly Polygon inflatedPolygon;
    readonly Location location;
    readonly List<Collider> tempColliders = new List<Collider>();

    internal WalkArea(string name, Location location, Plane plane, params Vector2[] vertices)
      : base(name, vertices)
    {
      this.location = location;
      Plane = plane;

      // The deflated copy is used to pull points just inside the edge, and the inflated copy is
      // used to find concave corners for path nodes. The constructor deflates by 0.05, but
      // OnPolygonChanged deflates by only 0.01.
      deflatedPolygon = new Polygon(vertices);
      deflatedPolygon.Inflate(-0.05f);
      inflatedPolygon = new Polygon(vertices);
      inflatedPolygon.Inflate(0.01f);
    }

    static bool CheckLineOfSight(Vector2 start, Vector2 end, IList<Collider> colliders)
    {
      // Points closer than about 0.7 units (squared length under 0.5) always count as visible, so
      // very short moves never get blocked by a collider.
      if ((start - end).LengthSquared() < 0.5f)
        return true;

      for (int index = 0; index < colliders.Count; index++)
      {
        if (!colliders[index].InLineOfSight(start, end))
          return false;
      }
      return true;
    }

    Vector2 ClampCore(Vector2 position, IList<Collider> colliders)
    {
      // Uses the low-accuracy containment test. A point outside the area is pulled onto the
      // deflated edge, so it lands a little inside the border and not on it.
      if (!Polygon.Contains(position, highAccuracy: false))
        position = deflatedPolygon.GetClosestPointOnEdge(position);

      // With null colliders only the area boundary is enforced. FindPath relies on this for its
      // direct-line result.
      if (colliders != null)
      {
        // Colliders are applied one after another, so pushing a point out of one collider can put
        // it inside an earlier one; overlapping colliders are not resolved.
        for (int index = 0; index < colliders.Count; index++)
          position = colliders[index].ClampOutside(position);
      }
      return position;
    }

    void CollectColliders(int blockingLevel, IList<Collider> list, bool ignoreObstacles)
    {
      for (int index = 0; index < colliders.Count; index++)
      {
        // Level 0 colliders block everyone. Any other collider blocks only callers whose level is
        // at least its own, and only while its State is On.
        if (colliders[index].BlockingLevel == 0 || blockingLevel >= colliders[index].BlockingLevel)
        {
          if (colliders[index].State == SwitchState.On)
            list.Add(colliders[index]);
        }
      }

      if (!ignoreObstacles)
      {
        for (int index = 0; index < location.Inventory.Count; index++)
        {
          // Inventory things without a collider, or that are not Thing25D, are skipped.
          if (location.Inventory[index] is Thing25D thing && thing.GetCollider() is Collider obstacle)
            list.Add(obstacle);
        }
      }
    }

    void CollectNodes()
    {
      findPathNodes.Clear();
      for (int index = 0; index < inflatedPolygon.VertexCount; index++)
      {
        // Only concave corners of the area become nodes, because a path only needs to bend around
        // inward corners. The node is placed at the deflated vertex, so it sits slightly inside
        // the area.
        if (inflatedPolygon.IsVertexConcave(index))
          findPathNodes.Add(PathNodePool.Instance.Pop(deflatedPolygon[index]));
      }

      for (int index = 0; index < findPathColliders.Count; index++)
        findPathNodes.AddRange(findPathColliders[index].GetNodes(this));
    }

    void LinkNodes(List<PathNode> nodeList, IList<Collider> colliders)
    {
      for (int i = 0; i < nodeList.Count; i++)
      {
        // Links are cleared here because the nodes come from a pool and can still hold links from
        // an earlier search.
        nodeList[i].Links.Clear();
        for (int j = 0; j < nodeList.Count; j++)
        {
          // Each unordered pair is tested once (j at most i) and linked in both directions; a node
          // is never linked to itself.
          if (j <= i && (object)nodeList[i] != (object)nodeList[j])
          {
            if (GameHelper.InLineOfSight(nodeList[i].Position, nodeList[j].Position, Polygon) && CheckLineOfSight(nodeList[i].Position, nodeList[j].Position, colliders))
            {
              nodeList[i].Links.Add(j);
              nodeList[j].Links.Add(i);
            }
          }
        }
      }
    }

    /// <summary>
    /// This rebuilds both offset polygons whenever the area's outline changes, so clamping and node
    /// placement follow the new shape.
    /// </summary>
    protected override void OnPolygonChanged()
    {
      deflatedPolygon.SetVertices(Polygon.GetVertices());
      deflatedPolygon.Inflate(-0.01f);
      inflatedPolygon.SetVertices(Polygon.GetVertices());
      inflatedPolygon.Inflate(0.01f);
    }

    /// <summary>
    /// Adds a collider with the specified parameters.
    /// </summary>
    public Collider AddCollider(string name, int passLevel, params Vector2[] vertices)
    {
      if (name == null)
        throw new ArgumentNullException(nameof(name));
      if (vertices == null)
        throw new ArgumentNullException(nameof(vertices));

      // Colliders added here are always of the Hole kind; passLevel becomes the collider's
      // blocking level.
      var collider = new Collider(name, ColliderKind.Hole, passLevel, vertices);
      colliders.Add(collider);
      return collider;
    }
    
    /// <summary>
    /// Clamps the specified position to fit inside this <see cref="WalkArea"/> and to be outside
    /// of any collider with the specified blocking level.
    /// </summary>
    public Vector2 Clamp(Vector2 position, int colliderBlockingLevel)
    {
      return Clamp(position, colliderBlockingLevel, ignoreObstacles: false);
    }

    /// <summary>
    /// Clamps the specified position to fit inside this <see cref="WalkArea"/> and to be outside
    /// of any collider with the specified blocking level.
    /// </summary>
    public Vector2 Clamp(Vector2 position, int colliderBlockingLevel, bool ignoreObstacles)
    {
      tempColliders.Clear();
      CollectColliders(colliderBlockingLevel, tempColliders, ignoreObstacles);
      return ClampCore(position, tempColliders);
    }
    
    /// <summary>
    /// Calculates a path to the specified destination.
    /// </summary>
    /// <param name="start">
    /// The start position.
    /// </param>
    /// <param name="end">
    /// The end position.
    /// </param>
    /// <param name="ignoreObstacles">
    /// The value indicating whether obstacles are ignored.
    /// </param>
    /// <param name="colliderBlockingLevel">
    /// The collider blocking level.
    /// </param>
    /// <returns>
    /// The path.
    /// </returns>
    public Vector2[] FindPath(Vector2 start, Vector2 end, bool ignoreObstacles, int colliderBlockingLevel)
    {
      // When start equals end there is nothing to walk, so an empty path is returned and not null.
      if (start == end)
        return GameHelper.EmptyVector2Array;

      findPathColliders.Clear();
      CollectColliders(colliderBlockingLevel, findPathColliders, ignoreObstacles);
      
      // Both ends are pulled inside the deflated polygon first, so that the line-of-sight test
      // works from valid points.
      start = deflatedPolygon.Clamp(start);
      end = deflatedPolygon.Clamp(end);
      // When the straight line is clear, a single-point path is returned and no graph is built.
      // That point is clamped only to the area, not to the colliders.
      if (GameHelper.InLineOfSight(start, end, Polygon) && CheckLineOfSight(start, end, findPathColliders))
        return new Vector2[] { ClampCore(end, null) };
      
      CollectNodes();
      // Start and end are clamped out of the colliders only after the nodes are collected, so the
      // start and end nodes match the clamped points.
      start = ClampCore(start, findPathColliders);
      end = ClampCore(end, findPathColliders);
      
      var startNode = PathNodePool.Instance.Pop(start);
      var endNode = PathNodePool.Instance.Pop(end);
      
      // The start node is put first and the end node last; the search gets both as arguments, and
      // the whole list is linked together.
      findPathNodes.Insert(0, startNode);
      findPathNodes.Add(endNode);
      LinkNodes(findPathNodes, findPathColliders);
      
      var path = AStar.CalculatePath(startNode, endNode, findPathNodes);
      // Every pooled node is released once the search is done, so no PathNode may be kept after
      // FindPath returns; the result holds only positions.
      PathNodePool.Instance.ReleaseAll();
      return path;
    }

    /// <summary>
    /// Gets a <see cref="Collider"/> by name.
    /// </summary>
    public Collider GetCollider(string name)
    {
      // Looks up by exact name and returns the first match. Duplicate names can exist because
      // AddCollider does not check for them.
      for (int index = 0; index < colliders.Count; index++)
      {
        if (colliders[index].Name == name)
          return colliders[index];
      }
      return null;
    }

    /// <summary>
    /// Gets whether the specified position is outside of all colliders of any blocking levels.
    /// </summary>
    public bool IsWalkable(Vector2 position)
    {
      // Unlike Clamp, this check ignores blocking levels and the On state: every named collider
      // and every collider-flagged thing blocks the point.
      if (!Polygon.Contains(position, highAccuracy: false))
        return false;

      for (int index = 0; index < colliders.Count; index++)
      {
        if (colliders[index].Polygon.Contains(position, highAccuracy: false))
          return false;
      }

      for (int index = 0; index < location.Inventory.Count; index++)
      {
        if (location.Inventory[index] is Thing25D thing && thing.IsCollider)
        {
          if (thing.CollisionBox.Contains(position))
            return false;
        }
      }

      return true;
    }
    
    /// <summary>
    /// Gets the plane of this <see cref="WalkArea"/>.
    /// </summary>
    public Plane Plane { get; private set; }

    /// <summary>
    /// Gets a random positon in this <see cref="WalkArea"/> that is not occupied by a collider.
    /// </summary>
    public Vector2 RandomWalkablePoint(Thing25D thing)
    {
      if (thing == null)
        throw new ArgumentNullException(nameof(thing));

      // The random point is taken inside the deflated outline and then clamped out of colliders,
      // so it can move from where it was drawn.
      return Clamp(deflatedPolygon.RandomPoint(), thing.ColliderBlockingLevel);
    }

    /// <summary>
    /// Gets a random positon in this <see cref="WalkArea"/> that is not occupied by a collider.
    /// </summary>
    public Vector2 RandomWalkablePoint(Thing25D thing, float minimumRadius, float maximumRadius)
    {
      if (thing == null)
        throw new ArgumentNullException(nameof(thing));

      return Clamp(deflatedPolygon.RandomPoint(thing.Position, minimumRadius, maximumRadius), thing.ColliderBlockingLevel);
    }

    /// <summary>
    /// Removes a collider with the specified parameters.
    /// </summary>
    public void RemoveCollider(string name)
    {
      // Nothing happens when the name does not match, since Remove is then given null.
      colliders.Remove(GetCollider(name));
    }
  }
}
