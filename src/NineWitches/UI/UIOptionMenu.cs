/*
 * Shows a stack of option blocks as a menu anchored to the bottom-left of the safe area, with the
 * top block as the current one. After DisplayOptions, the options fade in one at a time on a
 * timer, and input is refused until every option is shown and no script is running. Choosing an
 * option increments the block's HitCount and hands the block's script to the session. OnUpdate
 * polls the script machine until that script stops, then EndOption applies the option's Once,
 * PopBlock and Quit flags and resets the selection. Removing the last block pops the scene.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.UI {
	public sealed class UIOptionMenu : HUDScene {
		#region Fields

		private const float leftMargin = 11;
		private const int optionVerticalSpacing = 7;

		/// <summary>
		/// The top of the stack is the menu on screen; PushBlock and PopBlock move between nested
		/// blocks.
		/// </summary>
		private readonly Stack<OptionBlock> blocks = new();
		private readonly ImageSprite bullet = new(NWGame.UIAtlas.OptionBullet) { PivotOrigin = RectanglePoint.Left };
		private readonly TextSprite optionText = new(SpriteFonts.Outlined) { PivotOrigin = RectanglePoint.LeftBottom };
		/// <summary>
		/// Index of the last option revealed. It is set to -1 by DisplayOptions so the first update
		/// reveals option 0.
		/// </summary>
		private int displayedOptions = 0;
		private readonly TinyTimer optionDisplayTimer = new();
		private readonly UIOptionMenuHelp menuHelp = new();
		/// <summary>
		/// The option whose script is running; EndOption uses it to apply that option's flags.
		/// </summary>
		private Option runningOption;
		/// <summary>
		/// While this is set, OnDraw hides the menu and CanHandleInput is false.
		/// </summary>
		private Script runningScript;
		private readonly UIControl selectControl = new(GameInputBinding.SelectOption) { PivotOrigin = RectanglePoint.Left, Scale = new Vector2(0.8f) };
		private readonly ImageSprite shade = new(NWGame.UIAtlas.BottomLayerShade) { PivotOrigin = RectanglePoint.Top, PositionX = GameConfig.VirtualCenter.X };
		private readonly StickAnalogButton stickButton = new(AnalogButtonSide.Left) { AutoRepeatRate = 200 };
		private readonly TextSprite titleText = new(SpriteFonts.Outlined) { Color = ColorPalette.OptionActive, PivotOrigin = RectanglePoint.LeftBottom };
		private int totalOptions;
		private readonly FloatTween xTween = new();
		private readonly FloatTween yTween = new();

		private static readonly InputBinding nextOptionBinding = NWGame.GetInputBinding(GameInputBinding.NextOption);
		private static readonly InputBinding previousOptionBinding = NWGame.GetInputBinding(GameInputBinding.PreviousOption);
		private static readonly InputBinding selectOptionBinding = NWGame.GetInputBinding(GameInputBinding.SelectOption);

		#endregion

		#region Public Constructors

		public UIOptionMenu() : base(GameInputBinding.None, HUDSceneSettings.NoButton | HUDSceneSettings.AllowedDuringOutcome) {
			selectControl.PositionX = leftMargin;
			bullet.PositionX = leftMargin + 1;

			optionText.Scale = ScaleInfo.TextOption * SpriteFonts.ScaleFactor;
			titleText.Scale = ScaleInfo.TextOption * SpriteFonts.ScaleFactor;
		}

		#endregion

		#region Private Methods

		private void DisplayOptions() {
			if (CurrentBlock != null) {
				// Start at -1 so the next OnUpdate steps to 0 and starts the reveal timer for the
				// first option.
				displayedOptions = -1;
				totalOptions = CurrentBlock.AvailableOptions.Count;
				// The shade fade gets 100 for each option, the same 100 the reveal timer gets per
				// option in OnUpdate. Three options give 300.
				shade.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, Color.Transparent, Color.White, 100 * totalOptions);
			}
		}

		private void EndOption() {
			runningScript = null;
			if (runningOption != null) {
				// Removal happens before the count check below, so a Once option that was the last
				// one also pops its block.
				if (runningOption.Settings.HasFlag(OptionSettings.Once))
					CurrentBlock.Remove(runningOption);
				if (runningOption.Settings.HasFlag(OptionSettings.PopBlock) || CurrentBlock.AvailableOptions.Count == 0)
					PopBlock();
				// The IsSceneActive check avoids popping the scene twice when PopBlock already did
				// it for an empty stack.
				if (runningOption.Settings.HasFlag(OptionSettings.Quit) && IsSceneActive)
					PopScene();
				runningOption = null;
			}
			ResetSelection();

			// The block now current may be the parent after a pop, or none at all.
			if (CurrentBlock != null) {
				CurrentBlock.Invalidate();
				// A block left with one option that quits or pops runs that option at once instead
				// of showing it. Any other count reveals the options again.
				if (CurrentBlock.AvailableOptions.Count == 1) {
					if (SelectedOption.Settings.HasFlag(OptionSettings.Quit) || SelectedOption.Settings.HasFlag(OptionSettings.PopBlock))
						RunSelectedOption();
				} else {
					DisplayOptions();
				}
			}
		}

		private void ResetSelection() {
			SelectedIndex = CurrentBlock == null ? -1 : 0;
		}

		private void RunSelectedOption() {
			if (SelectedOption == null)
				return;
			// Counted before the script starts, so the script can read how many times this block
			// has been chosen.
			CurrentBlock.HitCount++;

			runningOption = SelectedOption;
			// Every option in a block shares the block's script. The script can tell which option
			// was chosen through SelectedOption and HitCount.
			runningScript = CurrentBlock.Script;
			NWGame.Session.AwaitScript(runningScript);
		}

		private void Shake() {
			// The two axes use different tweens and opposite directions, so the selected line
			// jitters diagonally.
			xTween.Start(TweenStyle.Linear, -0.5f, 0.5f, 70, 2);
			yTween.Start(TweenStyle.Linear, 0.5f, -0.5f, 90, 2);
		}

		#endregion

		#region Protected Methods

		protected override void OnDraw(GameTime gameTime) {
			if (runningScript != null || CurrentBlock == null)
				return;

			SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
			// The loops run from the last option to the first and move up by optionVerticalSpacing
			// each step. The last option therefore sits at the bottom and option 0 at the top,
			// with the title above it.
			var position = GameConfig.SafeArea.GetPoint(RectanglePoint.LeftBottom, leftMargin + 2, -7);
			// The shade's top sits above every line plus the title. For 3 options and no title it
			// lands 7*3 + 5 + 10 = 36 above the bottom line.
			shade.PositionY = position.Y - (optionVerticalSpacing * CurrentBlock.AvailableOptions.Count) - (titleText.IsEmpty ? 5 : titleText.BoundingBox.Height) - 10;
			shade.Draw(gameTime);
			for (int i = CurrentBlock.AvailableOptions.Count - 1; i >= 0; i--) {
				optionText.Text = CurrentBlock.AvailableOptions[i].Text;
				optionText.Position = position;
				if (SpriteFonts.CurrentSet == FontSet.Chinese)
					optionText.PositionY += 1;
				else if (SpriteFonts.CurrentSet == FontSet.Japanese) {
					optionText.PositionY += 2;
				}
				// Nothing is highlighted until the reveal has finished.
				optionText.Color = !IsDisplayingOptions && CurrentBlock.AvailableOptions[i] == SelectedOption ? ColorPalette.OptionActive : ColorPalette.OptionInactive;
				if (!IsDisplayingOptions && CurrentBlock.AvailableOptions[i] == SelectedOption) {
					// Taken before the shake offset is added, so the select control stays still
					// while the text jitters.
					selectControl.PositionY = optionText.BoundingBox.GetPoint(RectanglePoint.Left).Y;
					if (xTween.State == RunningState.Running)
						optionText.PositionX += xTween.CurrentValue;
					if (yTween.State == RunningState.Running)
						optionText.PositionY += yTween.CurrentValue;
				}
				if (IsDisplayingOptions && optionDisplayTimer.IsRunning && i == displayedOptions) {
					// Fade-in of the option now being revealed. At 50 of 100 elapsed it is halfway
					// from transparent.
					var interpolationValue = optionDisplayTimer.ElapsedTime / (float)optionDisplayTimer.Duration;
					optionText.Color = Color.Lerp(Color.Transparent, optionText.Color, interpolationValue);
				}
				// Only options up to displayedOptions are drawn, so they appear from the top line
				// downward.
				if (i <= displayedOptions)
					optionText.Draw(gameTime);
				position.Y -= optionVerticalSpacing;
			}

			if (!titleText.IsEmpty) {
				titleText.PositionX = leftMargin;
				titleText.PositionY = position.Y - 2;
				titleText.Draw(gameTime);
			}

			SpriteBatchHelper.End();

			// Text is drawn with linear sampling, while the bullets and control use point sampling
			// at rounded positions.
			SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
			position = GameHelper.Round(GameConfig.SafeArea.GetPoint(RectanglePoint.LeftBottom, leftMargin, -11), 0);
			for (int i = CurrentBlock.AvailableOptions.Count - 1; i >= 0; i--) {
				if (IsDisplayingOptions && optionDisplayTimer.IsRunning && i == displayedOptions) {
					var interpolationValue = optionDisplayTimer.ElapsedTime / (float)optionDisplayTimer.Duration;
					bullet.Color = Color.Lerp(Color.Transparent, optionText.Color, interpolationValue);
				} else {
					bullet.Color = Color.White;
				}
				bullet.PositionY = position.Y + SpriteFonts.OptionBulletVerticalOffset;
				if (i <= displayedOptions)
					bullet.Draw(gameTime);
				position.Y -= optionVerticalSpacing;
			}

			// The gamepad select prompt shows only once the options are all revealed. Keyboard
			// players get menuHelp instead.
			if (!InputEngine.IsSuspended && !IsDisplayingOptions && NWGame.Instance.ActiveDevice == InputDevice.Gamepad)
				selectControl.Draw(gameTime);

			SpriteBatchHelper.End();

			if (NWGame.Instance.ActiveDevice == InputDevice.Keyboard)
				menuHelp.Draw(gameTime);
		}

		protected override InputHandleResult OnHandleInput(GameTime gameTime) {
			// The session gets first claim on menu input.
			if (NWGame.Session.HandleMenuInput())
				return InputHandleResult.Handled;
			// Previous is checked before next, so it wins if both are pressed.
			if (previousOptionBinding.IsPressed(NWGame.PlayerIndex) || stickButton.IsUp(NWGame.PlayerIndex)) {
				SoundHelper.Play(SoundCueName.ChangeSelection);
				MovePrevious();
				Shake();
				return InputHandleResult.Handled;
			} else if (nextOptionBinding.IsPressed(NWGame.PlayerIndex) || stickButton.IsDown(NWGame.PlayerIndex)) {
				SoundHelper.Play(SoundCueName.ChangeSelection);
				MoveNext();
				Shake();
				return InputHandleResult.Handled;
			} else if (selectOptionBinding.IsPressed(NWGame.PlayerIndex)) {
				RunSelectedOption();
				return InputHandleResult.Handled;
			}
			return InputHandleResult.Unhandled;
		}

		protected override void OnLoadContent() {
			base.OnLoadContent();

			ResetSelection();
			// Refreshes the prompt image for the current device each time the menu loads.
			selectControl.Invalidate();
			DisplayOptions();
		}

		protected override void OnUnloadContent() {
			base.OnUnloadContent();
			// All blocks are dropped on unload, so blocks must be pushed again before the menu is
			// shown next time.
			Clear();
		}

		protected override void OnUpdate(GameTime gameTime) {
			shade.Update(gameTime);
			selectControl.Update(gameTime);
			titleText.Update(gameTime);

			stickButton.Update(gameTime);

			xTween.Update(gameTime);
			yTween.Update(gameTime);

			// EndOption runs before the reveal step below. When it calls DisplayOptions, this same
			// update already moves displayedOptions from -1 to 0.
			if (runningScript != null && !NWGame.Session.ScriptMachine.IsExecuting(runningScript)) {
				EndOption();
			}
			if (IsDisplayingOptions) {
				if (optionDisplayTimer.IsRunning)
					optionDisplayTimer.Update(gameTime);
				else {
					// Each time the timer is idle, one more option is revealed. When
					// displayedOptions reaches totalOptions, the reveal stops.
					displayedOptions++;
					optionDisplayTimer.Start(100);
				}
			}

			if (NWGame.Instance.ActiveDevice == InputDevice.Keyboard)
				menuHelp.Update(gameTime);

			base.OnUpdate(gameTime);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Input waits until every option has been revealed (e.g. 3 of 3) and no option script is
		/// running.
		/// </summary>
		public override bool CanHandleInput => displayedOptions == totalOptions && runningScript == null && base.CanHandleInput;

		public OptionBlock CurrentBlock => blocks.Count > 0 ? blocks.Peek() : null;

		/// <summary>
		/// False before DisplayOptions has ever run, since totalOptions starts at 0.
		/// </summary>
		public bool IsDisplayingOptions => totalOptions > 0 && displayedOptions < totalOptions;

		public bool IsScriptRunning => runningScript != null;

		public int SelectedIndex { get; private set; }

		/// <summary>
		/// -1 means there is no block; otherwise this indexes the current block's available
		/// options.
		/// </summary>
		public Option SelectedOption => SelectedIndex != -1 ? CurrentBlock.AvailableOptions[SelectedIndex] : null;

		public string Title {
			get => titleText.Text;
			set => titleText.Text = value;
		}

		#endregion

		#region Public Methods

		public void Clear() {
			blocks.Clear();
			SelectedIndex = -1;
			runningScript = null;
		}

		public void MoveNext() {
			if (CurrentBlock == null || CurrentBlock.AvailableOptions.Count <= 1)
				return;

			// The selection wraps around: with 3 options, index 2 goes to 0. MovePrevious goes
			// from 0 to 2.
			if (SelectedIndex < CurrentBlock.AvailableOptions.Count - 1)
				SelectedIndex++;
			else
				SelectedIndex = 0;
		}

		public void MovePrevious() {
			if (CurrentBlock == null || CurrentBlock.AvailableOptions.Count <= 1)
				return;

			if (SelectedIndex > 0)
				SelectedIndex--;
			else
				SelectedIndex = CurrentBlock.AvailableOptions.Count - 1;

		}

		public void PopBlock() {
			blocks.Pop();
			ResetSelection();

			// Popping the last block also closes the scene when the scene is active.
			if (blocks.Count == 0 && IsSceneActive)
				PopScene();
		}

		public void PushBlock(string name, Script script) {
			blocks.Push(new OptionBlock(name, script));
			// The new block becomes current with its first option selected. It is not revealed
			// until DisplayOptions runs.
			ResetSelection();
		}
		#endregion
	}
}
