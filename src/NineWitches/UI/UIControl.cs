/*
 * Draws the on-screen image for one input binding and keeps it in step with the player's active
 * input device and gamepad style. Changing the binding or the naming mode calls Invalidate.
 * OnInvalidate loads the image from the UI atlas, records the current device and gamepad style,
 * and calls the optional callback. OnUpdate advances the shake tween and sprite, and invalidates
 * again whenever the device or style differs from what was recorded, so the image reloads after a
 * switch. Shake adds an offset to the sprite only while it is being drawn.
 */
using Microsoft.Xna.Framework;
using System;
using SylaTo;
using TinyEngine;


namespace NineWitches.UI {
	// Inside the namespace, so these bridge properties win over the bridge types of the same name from SylaTo.
	using static SylaTo.PlatformBridge;

	public sealed class UIControl : UIComponent {
		#region Fields

		/// <summary>
		/// Null when GetInputBinding gives nothing; then nothing is drawn.
		/// </summary>
		private InputBinding inputBinding;
		private InputDevice lastKnownDevice;
		private GamePadStyle lastKnownGamePadStyle;
		/// <summary>
		/// Optional; invoked at the end of every OnInvalidate.
		/// </summary>
		private readonly Action onDeviceChange;
		private Vector2Tween shakeTween;
		private readonly ImageSprite sprite = new();
		private bool useBindingNameForImage;

		#endregion

		#region Public Constructors

		public UIControl() : this(GameInputBinding.None) { }

		public UIControl(GameInputBinding binding) : this(binding, null) { }

		public UIControl(GameInputBinding binding, Action onDeviceChange) {
			// Assigns through the property, so a non-null binding passes the change check and
			// triggers Invalidate.
			InputBinding = NWGame.GetInputBinding(binding);
			this.onDeviceChange = onDeviceChange;
		}

		#endregion

		#region Protected Methods

		protected override void OnDraw(GameTime gameTime) {
			if (inputBinding != null) {
				// The shake offset is added only around Draw and taken off again, so Position
				// never keeps the jitter.
				if (IsShaking)
					sprite.Position += shakeTween.CurrentValue;
				sprite.Draw(gameTime);
				if (IsShaking)
					sprite.Position -= shakeTween.CurrentValue;
			}
		}

		protected override void OnInvalidate() {
			// Cleared first, so a null binding leaves no stale image behind.
			sprite.Image = null;
			if (inputBinding != null) {
				sprite.Image = NWGame.UIAtlas.GetInputBindingImage(inputBinding, UseBindingNameForImage);
			}

			lastKnownDevice = NWGame.Instance.ActiveDevice;
			lastKnownGamePadStyle = GameBridge.GamePadStyle;

			onDeviceChange?.Invoke();
		}

		protected override void OnUpdate(GameTime gameTime) {
			shakeTween?.Update(gameTime);
			sprite.Update(gameTime);

			// This comparison against the values recorded in OnInvalidate is what refreshes the
			// image when the player changes device.
			if (NWGame.Instance.ActiveDevice != lastKnownDevice || GameBridge.GamePadStyle != lastKnownGamePadStyle) {
				Invalidate();
			}
		}

		#endregion

		#region Public Properties

		public RectangleF BoundingBox => sprite.BoundingBox;

		public Color Color { get => sprite.Color; set => sprite.Color = value; }

		public InputBinding InputBinding {
			get => inputBinding;
			set {
				if (value != inputBinding) {
					inputBinding = value;
					// Resetting the recorded device makes OnUpdate see a change (unless the active
					// device is None) until OnInvalidate records it again.
					lastKnownDevice = InputDevice.None;
					lastKnownGamePadStyle = GameBridge.GamePadStyle;
					Invalidate();
				}
			}
		}
		public bool IsShaking => shakeTween != null && shakeTween.IsRunning;

		public RectanglePoint PivotOrigin { get => sprite.PivotOrigin; set => sprite.PivotOrigin = value; }

		public Vector2 Position {
			get => sprite.Position;
			// At a scale of exactly one the value is kept as given; any other scale stores
			// GameHelper.Round(value, 0).
			set => sprite.Position = (sprite.Scale == Vector2.One ? value : GameHelper.Round(value, 0)); }

		public float PositionX { get => sprite.PositionX; set => sprite.PositionX = value; }

		public float PositionY { get => sprite.PositionY; set => sprite.PositionY = value; }

		public Vector2 Scale { get => sprite.Scale; set => sprite.Scale = value; }

		public Sprite Sprite => sprite;

		public Tweens Tweens => sprite.Tweens;

		public bool UseBindingNameForImage {
			get => useBindingNameForImage;
			set { if (value != useBindingNameForImage) { useBindingNameForImage = value; Invalidate(); } }
		}

		#endregion

		#region Public Methods

		public void Shake() {
			if (shakeTween == null) shakeTween = new();
			// Calling this again restarts the same tween from -0.5, so repeated shakes don't
			// stack.
			shakeTween.Start(TweenStyle.Linear, new Vector2(-0.5f), new Vector2(0.5f), 66, 2);
		}

		#endregion
	}
}
