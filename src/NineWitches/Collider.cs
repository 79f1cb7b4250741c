using Microsoft.Xna.Framework;
using TinyEngine;
using TinyEngine.PathFinding;

namespace NineWitches
{
  /// <summary>
  /// Represents a collider.
  /// </summary>
  public sealed class Collider
  {
    /// <summary>
    /// Both offset polygons start empty, and Invalidate fills them from the collider's outline.
    /// </summary>
    readonly Polygon inflatedPolygon = new Polygon((Vector2[])null);
    readonly Polygon deflatedPolygon = new Polygon((Vector2[])null);

    internal Collider(string name, ColliderKind kind, int blockingLevel, Vector2[] vertices)
    {
      Name = name;
      Kind = kind;
      BlockingLevel = blockingLevel;
      // Invalidate is passed to the Polygon as its callback, so the offset copies are rebuilt when
      // the outline changes. It is also called directly below to fill them the first time.
      Polygon = new Polygon(vertices, Invalidate);
      Invalidate();
    }

    void Invalidate()
    {
      inflatedPolygon.SetVertices(Polygon.GetVertices());
      inflatedPolygon.Inflate(0.01f);
      deflatedPolygon.SetVertices(Polygon.GetVertices());
      deflatedPolygon.Inflate(-0.01f);
    }

    /// <summary>
    /// Gets the blocking level.
    /// </summary>
    public int BlockingLevel { get; private set; }

    /// <summary>
    /// Clamps the specified position to a position that is outside of this collider.
    /// </summary>
    public Vector2 ClampOutside(Vector2 position)
    {
      // A point inside is moved to the inflated edge, so it ends slightly outside the collider and
      // the next Contains test does not catch it again.
      if (Polygon.Contains(position))
        position = inflatedPolygon.GetClosestPointOnEdge(position);
      return position;
    }

    /// <summary>
    /// Gets the kind of this <see cref="Collider"/>.
    /// </summary>
    public ColliderKind Kind { get; private set; }

    /// <summary>
    /// Gets whether a line from start to end has sight outside of this collider.
    /// </summary>
    public bool InLineOfSight(Vector2 start, Vector2 end)
    {
      // Tests against the slightly shrunken outline, so a line that only grazes the collider's
      // edge or its node corners still counts as a clear view.
      return GameHelper.InLineOfSight(start, end, deflatedPolygon);
    }
    
    /// <summary>
    /// Gets the nodes of this <see cref="Collider"/> that are inside the specified <see cref="WalkArea"/> instance.
    /// </summary>
    public PathNode[] GetNodes(WalkArea walkArea)
    {
      if (walkArea == null)
        throw new System.ArgumentNullException(nameof(walkArea));

      var list = new System.Collections.Generic.List<PathNode>();
      for (int index = 0; index < Polygon.VertexCount; index++)
      {
        // Only convex corners of the inflated outline are used as nodes, and only those that lie
        // inside the walk area. Nodes sit just outside the collider, so paths can pass around its
        // corners.
        if (!inflatedPolygon.IsVertexConcave(index) && walkArea.Polygon.Contains(inflatedPolygon[index]))
          list.Add(PathNodePool.Instance.Pop(inflatedPolygon[index]));
      }
      return list.ToArray();
    }

    /// <summary>
    /// Gets the state.
    /// </summary>
    public SwitchState State { get; set; } = SwitchState.On;

    /// <summary>
    /// Gets the name of this <see cref="Collider"/>.
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Gets the <see cref="Polygon"/> of this <see cref="Collider"/>.
    /// </summary>
    public Polygon Polygon { get; private set; }

    /// <summary>
    /// Gets a string representation of this <see cref="Collider"/>.
    /// </summary>
    public override string ToString()
    {
      // An unnamed collider falls back to the default type name.
      return Name ?? base.ToString();
    }
  }
}
