/*
 * Shows a text label with an optional image beside it, sharing one position and pivot. Setters for
 * position, image, padding and scale call Invalidate, mostly only when the value actually changes.
 * OnInvalidate then lays out the pair: the image goes at Position with the chosen pivot, and the
 * text is placed on the side of the image given by that pivot. Drawing and layout are skipped
 * while the text is empty, so an image with no text is never shown.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches.UI
{
	public class UILabel : UIComponent
	{
		#region Variables
		/// <summary>
		/// Null when built through the font-only constructor; IsImageVisible can hide it without
		/// removing it.
		/// </summary>
		private TinyEngine.Sprite image;
		private Vector2 position;
		private readonly TextSprite textSprite;
		/// <summary>
		/// Gap between image and text: X separates them horizontally and Y shifts the text
		/// vertically.
		/// </summary>
		private Vector2
			imagePadding = new Vector2 (2, 0),
			imageScale = Vector2.One,
			textScale = ScaleInfo.TextMedium;
		#endregion

		/// <summary>
		/// Font-only label with no image and the palette's default text color.
		/// </summary>
		public UILabel (SpriteFont font)
			: this ((Sprite)null, font, ColorPalette.Text)
		{ }

		public UILabel (Sprite image, SpriteFont font, Color textColor)
		{
			this.image = image;
			textSprite = new TextSprite (font);
			TextColor = textColor;
			ImagePadding = imagePadding;
		}

		#region Properties
		public SpriteBatchCamera Camera { get; set; } = SpriteBatchCamera.UI;
		public bool IsImageVisible { get; set; } = true;

		#region Public Properties

		/// <summary>
		/// Union of the image and text boxes; OnInvalidate uses its width to center the pair.
		/// </summary>
		public RectangleF BoundingBox
		{
			get { return RectangleF.Union (image.BoundingBox, textSprite.BoundingBox); }
		}

		public CharacterCasing CharacterCasing
		{
			get { return textSprite.CharacterCasing; }
			set { textSprite.CharacterCasing = value; }
		}

		public SpriteFont Font
		{
			get { return textSprite.Font; }
			set { textSprite.Font = value; }
		}

		public Sprite Image
		{
			get { return image; }
			set
			{
				if (value != image)
				{
					image = value;
					Invalidate ();
				}
			}
		}

		public Color ImageColor
		{
			get { return image.Color; }
			set { image.Color = value; }
		}

		public RectangleF ImageBoundingBox
		{
			get { return image.BoundingBox; }
		}

		public Vector2 ImagePadding
		{
			get { return imagePadding; }
			set
			{
				if (value != imagePadding)
				{
					imagePadding = value;
					Invalidate ();
				}
			}
		}

		public Vector2 ImageScale
		{
			get { return imageScale; }
			set
			{
				if (value != imageScale)
				{
					imageScale = value;
					Invalidate ();
				}
			}
		}

		public bool IsEmpty
		{
			get { return textSprite.IsEmpty; }
		}

		public bool IsLocalizable
		{
			get { return textSprite.IsLocalizable; }
			set { textSprite.IsLocalizable = value; }
		}

		/// <summary>
		/// Stored on the image and read back from it, so it also decides which side the text goes
		/// on.
		/// </summary>
		public RectanglePoint PivotOrigin
		{
			get { return image.PivotOrigin; }
			set
			{
				image.PivotOrigin = value;
				Invalidate ();
			}
		}

		public Vector2 Position
		{
			get { return position; }
			set
			{
				if (value != position)
				{
					position = value;
					Invalidate ();
				}
			}
		}

		public float PositionX
		{
			get { return position.X; }
			set
			{
				if (value != position.X)
				{
					position.X = value;
					Invalidate ();
				}
			}
		}

		public float PositionY
		{
			get { return position.Y; }
			set
			{
				if (value != position.Y)
				{
					position.Y = value;
					Invalidate ();
				}
			}
		}

		/// <summary>
		/// Unlike the other setters, this one invalidates even when the value is unchanged.
		/// </summary>
		public Vector2 TextScale
		{
			get { return textScale; }
			set
			{
				textScale = value;
				Invalidate ();
			}
		}

		public string Text
		{
			get { return textSprite.Text; }
			set
			{
				if (value != textSprite.Text)
				{
					textSprite.Text = value;
					Invalidate ();
				}
			}
		}

		public RectangleF TextBoundingBox
		{
			get { return textSprite.BoundingBox; }
		}

		public Color TextColor
		{
			get { return textSprite.Color; }
			set { textSprite.Color = value; }
		}
		#endregion

		#endregion

		#region Methods

		#region UIComponent Overrides
		/// <summary>
		/// The image uses point sampling and the text uses linear sampling, so each is drawn in its
		/// own batch with the label's camera.
		/// </summary>
		protected override void OnDraw (GameTime gameTime)
		{
			if (textSprite.IsEmpty) return;

			if (image != null && IsImageVisible)
			{
				SpriteBatchHelper.Begin (Camera, SamplerState.PointClamp);
				image.Draw (gameTime);
				SpriteBatchHelper.End ();
			}

			SpriteBatchHelper.Begin (Camera, SamplerState.LinearClamp);
			textSprite.Draw (gameTime);
			SpriteBatchHelper.End ();
		}

		/// <summary>
		/// Re-lays out the label after any property change; the text scale also picks up the
		/// current font set's scale factor.
		/// </summary>
		protected override void OnInvalidate ()
		{
			if (textSprite.IsEmpty) return;

			image.Scale = ImageScale;
			textSprite.Scale = TextScale * SpriteFonts.ScaleFactor;

			image.PivotOrigin = PivotOrigin;
			image.Position = Position;
			// Right-side pivots put the text to the image's left, right-pivoted and 2 units away,
			// so the label grows leftward from Position.
			if (PivotOrigin == RectanglePoint.Right ||
				PivotOrigin == RectanglePoint.RightBottom ||
				PivotOrigin == RectanglePoint.RightTop)
			{
				textSprite.PivotOrigin = RectanglePoint.Right;
				textSprite.Position = image.BoundingBox.GetPoint
					(RectanglePoint.Left, -imagePadding.X, imagePadding.Y);
			}
			else
			{
				// All other pivots put the text 2 units to the right of the image.
				textSprite.PivotOrigin = RectanglePoint.Left;
				textSprite.Position = image.BoundingBox.GetPoint
					(RectanglePoint.Right, imagePadding.X, imagePadding.Y);
				// Centered pivots shift both parts left by half the combined width: a 40-unit-wide
				// label moves 20 units so the pair is centered on Position.
				if (PivotOrigin == RectanglePoint.Bottom ||
					PivotOrigin == RectanglePoint.Top ||
					PivotOrigin == RectanglePoint.Middle)
				{
					var offset = BoundingBox.Width / 2.0f;
					image.PositionX -= offset;
					textSprite.PositionX -= offset;
				}
			}

			// The default font set draws text one unit higher.
			if (SpriteFonts.CurrentSet == FontSet.Default)
				textSprite.PositionY -= 1.0f;
		}

		protected override void OnUpdate (GameTime gameTime)
		{
			image.Update (gameTime);
			textSprite.Update (gameTime);
		}
		#endregion

		#endregion
	}
}
