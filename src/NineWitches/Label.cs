/*
 * Wraps a TextSprite in a script-exposed 2.5D entity that draws a single piece of text. Position
 * and pivot changes on the entity are copied onto the sprite, and the text, color, outline font
 * and size properties read and write the sprite directly.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
	[TinyEntity]
	public sealed class Label : Thing25D
	{
		#region Constructors

		public Label(string name) : base(name)
		{
			// empty code
		}

		#endregion Constructors

		#region Update & Draw

		protected override void OnDraw(GameTime gameTime)
		{
			base.OnDraw(gameTime);
			textSprite.Draw(gameTime);
		}

		protected override void OnPivotOriginChanged()
		{
			base.OnPivotOriginChanged();
			textSprite.PivotOrigin = PivotOrigin;
		}

		protected override void OnPositionChanged()
		{
			base.OnPositionChanged();
			textSprite.Position = Position;
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);
			textSprite.Update(gameTime);
		}

		#endregion Update & Draw

		#region Properties

		[TinyProperty(CodingContext.Any)]
		public bool Outline
		{
			get
			{
				// Reports true only when the sprite's font is exactly the outlined font.
				return textSprite.Font == SpriteFonts.Outlined;
			}
			set
			{
				textSprite.Font = value ? SpriteFonts.Outlined : SpriteFonts.Regular;
			}
		}

		[TinyProperty(CodingContext.Any)]
		public string Text
		{
			get
			{
				return textSprite.Text;
			}
			set
			{
				textSprite.Text = value;
			}
		}

		[TinyProperty(CodingContext.Any)]
		public Color TextColor
		{
			get
			{
				return textSprite.Color;
			}
			set
			{
				textSprite.Color = value;
			}
		}

		[TinyProperty(CodingContext.Any)]
		public TextSize TextSize
		{
			get
			{
				return textSize;
			}
			set
			{
				// Assigning the size already stored does nothing, so the sprite keeps its current
				// scale until a different size is set.
				if (value != textSize)
				{
					textSize = value;
					// The final scale is the size's text scale multiplied by the global font scale
					// factor.
					textSprite.Scale = ScaleInfo.GetTextScale(value) * SpriteFonts.ScaleFactor;
				}
			}
		}

		#endregion Properties

		#region Fields

		private TextSize textSize;
		private readonly TextSprite textSprite = new TextSprite(SpriteFonts.Regular);

		#endregion Fields
	}
}
