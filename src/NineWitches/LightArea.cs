using System;
using Microsoft.Xna.Framework;
using SylaTo;
using TinyEngine;

namespace NineWitches
{
	/// <summary>
	/// Represents an area lit by one light source, which tints the light-sensitive things inside it. A directional light
	/// is strongest on the side of its source and falls to half strength on the opposite side.
	/// </summary>
	public sealed class LightArea : Area
	{
		private readonly ColorTween colorTween = new ColorTween();

		public LightArea(string name, LightDirection direction, Color color, params Vector2[] vertices)
			: base(name, vertices)
		{
			Direction = direction;
			Color = color;
		}

		/// <summary>
		/// Creates a nameless light with no polygon yet, for a thing that carries its own light.
		/// </summary>
		public LightArea(Color color)
			: this(string.Empty, LightDirection.Center, color, null)
		{
		}

		/// <summary>
		/// Gets or sets the colour of the light.
		/// </summary>
		public Color Color { get; set; }

		/// <summary>
		/// Gets where the light source is.
		/// </summary>
		public LightDirection Direction { get; private set; }

		/// <summary>
		/// Gets or sets a value indicating whether the light shines; a hidden light tints nothing.
		/// </summary>
		public bool IsVisible { get; set; } = true;

		/// <summary>
		/// Makes the light swing towards another colour and back.
		/// </summary>
		/// <param name="duration">Milliseconds of one swing.</param>
		/// <param name="count">Number of swings; -1 for no end.</param>
		public void Blink(TweenStyle style, int duration, int count, Color color)
		{
			colorTween.Start(style, Color, color, duration, count);
		}

		/// <summary>
		/// Calculates the colour of a thing at a position inside the area.
		/// </summary>
		public Color CalculateColor(Color color, Vector2 position)
		{
			if (!IsVisible)
			{
				return color;
			}

			var light = colorTween.IsRunning ? colorTween.CurrentValue : Color;
			if (Direction != LightDirection.Center && !IsEmpty)
			{
				// The distance from the source side, from 0 to 1 across the area's bounds.
				var bounds = Polygon.AsRectangle;
				float width = Math.Max(1, bounds.Width);
				float height = Math.Max(1, bounds.Height);
				float distance;
				switch (Direction)
				{
					case LightDirection.Left: distance = (position.X - bounds.Left) / width; break;
					case LightDirection.Right: distance = (bounds.Right - position.X) / width; break;
					case LightDirection.Up: distance = (position.Y - bounds.Top) / height; break;
					default: distance = (bounds.Bottom - position.Y) / height; break;
				}

				light = Color.Lerp(light, new Color(light.ToVector3() * 0.5f), MathHelper.Clamp(distance, 0f, 1f));
			}

			return new Color(color.ToVector4() * new Vector4(light.ToVector3(), 1f));
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			colorTween.Update(gameTime);
		}
	}
}
