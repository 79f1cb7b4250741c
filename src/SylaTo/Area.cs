/*
 * Models a named polygonal region with an on/off State that subclasses can extend. The constructor
 * passes OnPolygonChanged to the Polygon it builds, and Update only forwards to the overridable
 * OnUpdate hook.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace SylaTo
{
	public class Area
	{
		public SwitchState State { get; set; } = SwitchState.On;

		public Area(string name, params Vector2[] vertices)
		{
			Name = name ?? throw new ArgumentNullException(nameof(name));
			// A null vertices array is replaced by an empty one, so the Polygon is still created
			// and IsEmpty can report it.
			Polygon = new Polygon(vertices ?? GameHelper.EmptyVector2Array, OnPolygonChanged);
		}

		protected virtual void OnPolygonChanged()
		{
		}

		protected virtual void OnUpdate(GameTime gameTime)
		{
			// Nothing to do yet.
		}

		public bool IsEmpty => Polygon == null || Polygon.IsEmpty;

		public string Name { get; private set; }

		/// <summary>
		/// Gets the area vector origin (outer) points.
		/// </summary>
		public Polygon Polygon { get; private set; }

		#region Public

		public override string ToString()
		{
			return Name;
		}

		public void Update(GameTime gameTime)
		{
			OnUpdate(gameTime);
		}
		#endregion
	}
}
