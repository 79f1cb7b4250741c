/*
 * Shows an owner's health as an icon with a number above the owner's bounding box. Each update
 * copies Owner.Health into Amount. A changed Amount resets the text and icon and, while visible,
 * tweens the icon scale from 1 to 1.2. Show makes the meter visible with an optional auto-hide
 * delay in milliseconds, and updating stops once it is hidden.
 */
using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches
{
	public sealed class HealthMeter : GameObject
	{
		private const float iconMaxScale = 1.2f;
		private const float iconMinScale = 1f;

		private readonly ImageSprite icon = new ImageSprite(NWGame.UIAtlas.HealthIcon) { PivotOrigin = RectanglePoint.RightBottom };
		private readonly TextSprite amountText = new TextSprite(SpriteFonts.Outlined) { Color = ColorPalette.Text, IsLocalizable = false, PivotOrigin = RectanglePoint.Left };

		private int amount;
		private int autoHideCooldown;
		private readonly Vector2Tween scaleTween = new Vector2Tween();

		public HealthMeter(DamageableThing owner)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}

			Owner = owner;
		}

		private void InvalidateIcon()
		{
			icon.Image = DamageableThing.GetHealthIcon(Owner);
		}

		private void InvalidatePosition()
		{
			this.icon.Position = Owner.BoundingBox.GetPoint(RectanglePoint.Top, Owner.HealthMeterOffset);
			// The number sits just right of the icon, offset by 1 and -1 from the icon's right
			// point.
			this.amountText.Position = icon.BoundingBox.GetPoint(RectanglePoint.Right, 1, -1);
		}

		protected override void OnDraw(GameTime gameTime)
		{
			this.icon.Draw(gameTime);
			this.amountText.Draw(gameTime);
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			// A cooldown of 0 means the meter never hides on its own. After Show(2000), it hides
			// once about two seconds of update time have passed.
			if (autoHideCooldown > 0)
			{
				autoHideCooldown -= gameTime.ElapsedGameTime.Milliseconds;

				if (autoHideCooldown <= 0)
				{
					Hide();
				}
			}

			Amount = Owner.Health;
			this.icon.Update(gameTime);

			InvalidatePosition();

			this.icon.Color = Owner.Color;
			this.amountText.Color = Owner.Color;
		}

		public int Amount
		{
			get { return amount; }
			set
			{
				if (value != amount)
				{
					amount = value;
					this.amountText.Text = value.ToString(CultureInfo.InvariantCulture);

					// The scale tween is skipped while hidden, but the text and icon still change
					// so they are current when the meter is shown.
					if (IsVisible)
					{
						this.scaleTween.Start(TweenStyle.Linear, new Vector2(iconMinScale), new Vector2(iconMaxScale), 100, 2);
						this.icon.Tweens.ScaleTween = this.scaleTween;
					}

					InvalidateIcon();
				}
			}
		}

		public override bool CanDraw
		{
			get { return IsVisible && !NWGame.Session.IsAwaiting && !Owner.HasSpeechBubble && !Owner.IsActing && !NWGame.Session.IsGameOver; }
		}

		public override bool CanUpdate
		{
			get { return IsVisible; }
		}

		public void Hide()
		{
			IsVisible = false;
		}

		public bool IsVisible { get; private set; }

		public DamageableThing Owner { get; private set; }

		public void Show()
		{
			Show(0);
		}

		/// <summary>
		/// Show resets the cooldown even when the meter is already visible, so calling it again
		/// extends or cancels auto-hide. Text scale and icon are reset only on the change from
		/// hidden to visible.
		/// </summary>
		public void Show(int duration)
		{
			autoHideCooldown = duration;

			if (IsVisible)
			{
				return;
			}

			this.amountText.Scale = ScaleInfo.TextSmall * SpriteFonts.ScaleFactor;

			if (SpriteFonts.CurrentSet == FontSet.Chinese)
			{
				this.amountText.Scale *= 0.8f;
			}

			icon.Image = NWGame.UIAtlas.HealthIcon;

			IsVisible = true;
			InvalidatePosition();
		}
	}
}
