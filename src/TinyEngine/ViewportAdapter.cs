/*
 * Fits a fixed base resolution into the real screen while keeping the base aspect ratio.
 * ChangeScreenSize, which the constructor also runs, recomputes the letterboxed
 * DestinationRectangle and the centered Viewport, writes that Viewport to the game's
 * GraphicsDevice, and marks the scale matrix stale. GetTransformationMatrix rebuilds the matrix
 * lazily, and ToDisplay and ToVirtual combine it with the viewport offset to map between base and
 * screen coordinates.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TinyEngine
{
	/// <summary>
	/// Scale expected screen to actual screen
	/// </summary>
	public class ViewportAdapter
	{
		public Color BackgroundColor { get; set; } = Color.Black;
		public int BaseHeight { get; private set; }
		public int BaseWidth { get; private set; }
		public float BaseAspectRatio { get; private set; }
		public Rectangle DestinationRectangle { get; private set; }
		public Viewport Viewport { get; private set; }
		public int ScreenWidth { get; private set; }
		public int ScreenHeight { get; private set; }
		public float ScreenAspectRatio { get; private set; }
		/// <summary>
		/// Set by SetupVirtualScreenViewport when the base image is limited by screen height, which
		/// makes the scale use heights instead of widths.
		/// </summary>
		bool invertScale;
		readonly TinyGame game;
		bool invalidateMatrix = true;
		Matrix scaleMatrix;

		internal ViewportAdapter(TinyGame game, int baseWidth, int baseHeight) :
			this(game, baseWidth, baseHeight, baseWidth, baseHeight)
		{ }

		internal ViewportAdapter(TinyGame game, int baseWidth, int baseHeight, int screenWidth, int screenHeight)
		{
			this.game = game;
			BaseWidth = baseWidth;
			BaseHeight = baseHeight;
			BaseAspectRatio = BaseWidth / (float)BaseHeight;

			ChangeScreenSize(screenWidth, screenHeight);
		}

		void InvalidateScaleMatrix()
		{
			// The scale is uniform on both axes. Base 320x180 on a 1280x1024 screen is
			// width-bound, giving 1280/320 = 4; on 1920x800 it is height-bound, giving 800/180 ≈
			// 4.44.
			if (!invertScale)
				Matrix.CreateScale(ScreenWidth / (float)BaseWidth, ScreenWidth / (float)BaseWidth, 1f, out scaleMatrix);
			else
				Matrix.CreateScale(ScreenHeight / (float)BaseHeight, ScreenHeight / (float)BaseHeight, 1f, out scaleMatrix);

			invalidateMatrix = false;
		}

		void SetupDestinationRectangle()
		{
			int x, y;
			// When the screen is no wider than the base, the image keeps full width with bars
			// above and below. For 320x180 on 1280x1024, height = min(1280/1.778 + 0.5, 1024) =
			// 720 and y = (1024 - 720)/2 = 152.
			if (ScreenAspectRatio <= BaseAspectRatio)
			{
				// Screen width is wider, so cut destination taller than screen
				int height = Math.Min((int)(ScreenWidth / BaseAspectRatio + 0.5f), ScreenHeight);
				y = (ScreenHeight - height) / 2;
				DestinationRectangle = new Rectangle(0, y, ScreenWidth, height);
			}
			else
			{
				// Screen height is taller, so cut destination wider than screen
				int width = (int)(ScreenHeight * BaseAspectRatio + 0.5f);
				var newWidth = Math.Min(width, ScreenWidth);
				x = (ScreenWidth - width) / 2;
				DestinationRectangle = new Rectangle(x, 0, newWidth, ScreenHeight);
			}
		}

		void SetupVirtualScreenViewport()
		{
			// Calculate base-resolution dependent dimensions
			int width = ScreenWidth;
			// Adding 0.5 before the int cast rounds to the nearest pixel.
			int height = (int)(width / BaseAspectRatio + 0.5f);

			// If the full-width height would overflow the screen, the width is derived from the
			// full height instead. For 1920x800 this gives height 800, width 1422 and X = 960 -
			// 711 = 249.
			if (height > ScreenHeight)
			{
				invertScale = true;
				height = ScreenHeight;
				width = (int)(height * BaseAspectRatio + 0.5f);
			}
			else
				invertScale = false;

			// Set the viewport
			Viewport = new Viewport()
			{
				X = ScreenWidth / 2 - width / 2,
				Y = ScreenHeight / 2 - height / 2,
				Width = width,
				Height = height
			};

			// The game's GraphicsDevice must already exist, including while the constructor runs.
			game.GraphicsDevice.Viewport = Viewport;
		}

		public void ChangeScreenSize(int screenWidth, int screenHeight)
		{
			ScreenAspectRatio = (float)screenWidth / (float)screenHeight;
			ScreenWidth = screenWidth;
			ScreenHeight = screenHeight;

			SetupDestinationRectangle();
			SetupVirtualScreenViewport();

			invalidateMatrix = true;
		}

		public Matrix GetTransformationMatrix()
		{
			if (invalidateMatrix)
				InvalidateScaleMatrix();

			return scaleMatrix;
		}

		/// <summary>
		/// Repeats the ChangeScreenSize layout for the current size and reapplies the viewport to
		/// the device.
		/// </summary>
		public void Prepare()
		{
			// Update configuration
			SetupVirtualScreenViewport();
			SetupDestinationRectangle();
			invalidateMatrix = true;
		}

		/// <summary>
		/// Convert virtual position to screen position
		/// </summary>
		/// <param name="virtualPosition">Virtual position</param>
		/// <returns>Screen position</returns>
		public Point ToDisplay(Point virtualPosition)
		{
			// Scales the base point, then shifts it by the viewport's top-left corner; ToVirtual
			// does the reverse.
			var vector = Vector2.Transform(new Vector2(virtualPosition.X, virtualPosition.Y), GetTransformationMatrix()) + new Vector2(Viewport.X, Viewport.Y);
			return vector.ToPoint();
		}

		/// <summary>
		/// Convert screen position to virtual position
		/// </summary>
		/// <param name="screenPosition">Screen position</param>
		/// <returns>Virtual position</returns>
		public Vector2 ToVirtual(Vector2 screenPosition)
		{
			// Subtracts the viewport offset, then applies the inverse scale. On 1280x1024, screen
			// (640, 512) minus (0, 152) is (640, 360), and dividing by 4 gives (160, 90).
			var invertedMatrix = Matrix.Invert(GetTransformationMatrix());
			return Vector2.Transform(screenPosition - new Vector2(Viewport.X, Viewport.Y), invertedMatrix);
		}

		/// <summary>
		/// Convert screen position to virtual position
		/// </summary>
		/// <param name="screenPosition">Screen position</param>
		/// <returns>Virtual position</returns>
		public Point ToVirtual(Point screenPosition)
		{
			var invertedMatrix = Matrix.Invert(GetTransformationMatrix());
			var vector = Vector2.Transform(new Vector2(screenPosition.X, screenPosition.Y) - new Vector2(Viewport.X, Viewport.Y), invertedMatrix);
			return vector.ToPoint();
		}
	}
}
