using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches
{
	/// <summary>
	/// Scrolls the credits text up the screen once, from below the bottom edge until its last line has left the top.
	/// The text has one entry per line: "# " starts a title, "## " a category, any other line is a name, and an empty
	/// line leaves a gap.
	/// </summary>
	public sealed class ClosingCredits : GameObject
	{
		/// <summary>
		/// Scrolling speed in pixels per second.
		/// </summary>
		private const float Speed = 15f;

		private readonly List<TextSprite> lines = new List<TextSprite>();
		private float offset;
		private float height;

		/// <summary>
		/// Gets a value indicating whether the credits are scrolling.
		/// </summary>
		public bool IsVisible { get; private set; }

		/// <summary>
		/// Lays out the text below the screen and starts scrolling it.
		/// </summary>
		public void Show(string text)
		{
			lines.Clear();
			height = 0f;
			foreach (var entry in (text ?? string.Empty).Replace("\r", string.Empty).Split('\n'))
			{
				var scale = ScaleInfo.TextCreditName;
				var color = ColorPalette.Credits;
				var value = entry.Trim();
				if (value.StartsWith("## "))
				{
					scale = ScaleInfo.TextCreditCategory;
					value = value.Substring(3);
				}
				else if (value.StartsWith("# "))
				{
					scale = ScaleInfo.TextCreditTitle;
					color = ColorPalette.Text;
					value = value.Substring(2);
				}

				var lineHeight = SpriteFonts.Regular.LineSpacing * scale.Y * SpriteFonts.ScaleFactor;
				if (value.Length == 0)
				{
					height += lineHeight / 2f;
					continue;
				}

				lines.Add(new TextSprite(SpriteFonts.Regular)
				{
					Color = color,
					IsLocalizable = false,
					PivotOrigin = RectanglePoint.Top,
					Position = new Vector2(GameConfig.BaseWidth / 2f, height),
					Scale = scale * SpriteFonts.ScaleFactor,
					Text = value,
				});
				height += lineHeight;
			}

			offset = GameConfig.BaseHeight;
			IsVisible = true;
		}

		protected override void OnDraw(GameTime gameTime)
		{
			if (!IsVisible)
			{
				return;
			}

			SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
			foreach (var line in lines)
			{
				// Lines are kept at their place in the text and moved by the scroll offset only while drawn.
				var position = line.Position;
				line.PositionY += offset;
				if (line.PositionY < GameConfig.BaseHeight && line.BoundingBox.Bottom > 0)
				{
					line.Draw(gameTime);
				}

				line.Position = position;
			}

			SpriteBatchHelper.End();
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			if (!IsVisible)
			{
				return;
			}

			offset -= Speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
			if (offset + height < 0f)
			{
				IsVisible = false;
			}
		}
	}
}
