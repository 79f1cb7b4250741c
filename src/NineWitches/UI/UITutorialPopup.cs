/*
 * Shows a modal panel for one TutorialStep. On load it chooses the image and text keys from the
 * step, plays a sound, and fades the panel in from transparent to the text colour. The close
 * button is hidden, and input is refused, until a 2000 ms cooldown has run down and the fade has
 * ended. Pressing the close binding pops the scene. Every update, UpdateColors copies the fade
 * tween's current colour to the container, image, title and description.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches.UI {
	public sealed class UITutorialPopup : HUDScene {
		#region Fields

		/// <summary>
		/// Milliseconds left before the button shows and input is accepted; set in OnLoadContent.
		/// </summary>
		private int buttonCooldown;
		private readonly UIControl button = new(GameInputBinding.Close);
		private readonly ImageSprite container = new(NWGame.UIAtlas.TutorialPopup) { PivotOrigin = RectanglePoint.Middle, Position = GameConfig.VirtualCenter };
		private readonly TextSprite description = new(SpriteFonts.Regular) { PivotOrigin = RectanglePoint.Middle, LineSpacing = 65, MaximumWidth = 126 };
		private readonly ColorTween fadeTween = new();
		private readonly ImageSprite image = new() { PivotOrigin = RectanglePoint.LeftTop };
		private readonly TextSprite title = new(SpriteFonts.Regular) { PivotOrigin = RectanglePoint.Top };

		private static readonly InputBinding closeBinding = NWGame.GetInputBinding(GameInputBinding.ClosePopup);

		#endregion

		#region Public Constructors

		public UITutorialPopup() : base(GameInputBinding.None, HUDSceneSettings.BackgroundShade) {
			// The container's position is fixed, so the image's place inside it can be set once,
			// 16 in from the top-left corner.
			image.Position = container.BoundingBox.GetPoint(RectanglePoint.LeftTop, 16, 16);
			title.Scale = ScaleInfo.TextTutorialTitle * SpriteFonts.ScaleFactor;
			description.Scale = ScaleInfo.TextTutorialDescription * SpriteFonts.ScaleFactor;
		}

		#endregion

		#region Private Methods

		private void UpdateColors() {
			// One fade colour drives every part of the panel except the button, which has its own
			// colour tween.
			container.Color = image.Color = title.Color = description.Color = fadeTween.CurrentValue;
		}

		#endregion

		#region Protected Methods

		protected override void OnDraw(GameTime gameTime) {
			base.OnDraw(gameTime);

			// Images use point sampling, and the title and description use linear sampling in a
			// second batch.
			SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
			container.Draw(gameTime);
			image.Draw(gameTime);
			if (buttonCooldown <= 0)
				button.Draw(gameTime);
			SpriteBatchHelper.End();

			SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
			title.Draw(gameTime);
			description.Draw(gameTime);
			SpriteBatchHelper.End();
		}

		protected override InputHandleResult OnHandleInput(GameTime gameTime) {
			if (closeBinding.IsPressed(NWGame.PlayerIndex)) {
				SoundHelper.Play(SoundCueName.CloseLayer);
				PopScene();
				return InputHandleResult.Handled;
			}

			return base.OnHandleInput(gameTime);
		}

		protected override void OnLoadContent() {
			base.OnLoadContent();

			buttonCooldown = 2000;

			fadeTween.Start(TweenStyle.Linear, Color.Transparent, ColorPalette.Text, 500);

			// The step's name forms the image name, and also the text keys such as
			// "TutorialPopups.<step>.Title".
			image.Image = NWGame.UIAtlas.GetImage("TutorialPopup-" + Step);
			string prefix = "TutorialPopups." + Step + ".";
			title.Text = prefix + "Title";
			description.Text = prefix + "Description";

			button.Position = container.BoundingBox.GetPoint(RectanglePoint.RightBottom, -13, -17);
			title.Position = container.BoundingBox.GetPoint(RectanglePoint.Top, 0, 4);
			// Chinese fonts need the title moved one unit lower.
			if (SpriteFonts.CurrentSet == FontSet.Chinese)
				title.PositionY += 1;
			description.Position = container.BoundingBox.GetPoint(RectanglePoint.Bottom, 0, -22);

			// The button's own colour tween runs from white to pink.
			button.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, Color.White, Color.Pink, 200);

			SoundHelper.Play(SoundCueName.TutorialPopup);

			// Applied right away, so the first frame already uses the fade's starting colour.
			UpdateColors();
		}

		protected override void OnUpdate(GameTime gameTime) {
			button.Update(gameTime);

			fadeTween.Update(gameTime);

			image.Update(gameTime);
			title.Update(gameTime);
			description.Update(gameTime);

			if (buttonCooldown > 0)
				buttonCooldown -= gameTime.ElapsedGameTime.Milliseconds;

			UpdateColors();

			base.OnUpdate(gameTime);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Closing is ignored while the fade runs or the cooldown is still counting down.
		/// </summary>
		public override bool CanHandleInput => !fadeTween.IsRunning && buttonCooldown <= 0 && base.CanHandleInput;

		public TutorialStep Step { get; set; }

		#endregion
	}
}
