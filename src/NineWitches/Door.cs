/*
 * Models a door connection that switches between a closed and an open animation, plays sounds by
 * door kind and rumbles the controller, and refuses to open while locked. With auto-close on,
 * opening starts a 400 ms countdown, and OnUpdate calls Close when it runs out. Auto-closing doors
 * are set back to closed when instantiated and again when content unloads.
 */
using System;
using Microsoft.Xna.Framework;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
	[SylaTo.Scripting.TinyEntity]
	public class Door : NineWitches.Connection
	{
		private const string ClosedAnimationName = "Closed";
		private const int autoCloseDuration = 400;
		private const string OpenAnimationName = "Open";
		private int autoCloseInterval;
		private bool autoClose = true;
		private bool isOpen;

		public Door(string name) : base(name)
		{
			Color = Color.White;
			DepthOffset = -100;
			DisplayName = "Nouns.Door";
			DoorKind = DoorKind.Wooden;
			PivotOrigin = RectanglePoint.LeftTop;
			HasInteractionFrame = false;
			IsHotspot = false;
			Verb = InteractionVerb.Open;

			// The sprite base name is the text after the first hyphen, so "Door-Attic" gives
			// "Attic". With no hyphen, IndexOf returns -1 and the whole name is used.
			var spriteName = name.Substring(name.IndexOf('-') + 1);

			Animations.Add(ClosedAnimationName).Frames.Add(spriteName + ClosedAnimationName, 1000);
			Animations.Add(OpenAnimationName).Frames.Add(spriteName + OpenAnimationName, 1000);
		}

		private void Vibrate()
		{
			float left, right;

			// Rumble depends on which side of the camera X the door lies. If the ratio test passes
			// and the door is not lateral, both motors run at 0.3. Otherwise only the motor on the
			// door's side runs: right when the door is right of the camera.
			if (PositionX > NWGame.Session.RoomCamera.Position.X)
			{
				if (NWGame.Session.RoomCamera.Position.X / PositionX < 5f && Orientation != ConnectionOrientation.Lateral)
				{
					left = 0.3f;
					right = 0.3f;
				}
				else
				{
					left = 0f;
					right = 0.3f;
				}
			}
			else
			{
				if (PositionX / NWGame.Session.RoomCamera.Position.X < 5f && Orientation != ConnectionOrientation.Lateral)
				{
					left = 0.3f;
					right = 0.3f;
				}
				else
				{
					left = 0.3f;
					right = 0f;
				}
			}

			InputEngine.Vibrate(NWGame.PlayerIndex, 150, left, right);
		}

		protected override void OnInstantiated(bool fromSaveFile)
		{
			base.OnInstantiated(fromSaveFile);

			if (AutoClose && IsOpen)
			{
				IsOpen = false;
			}
		}

		protected override void OnUnloadContent()
		{
			if (AutoClose)
			{
				IsOpen = false;
			}

			base.OnUnloadContent();
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);

			// The countdown pauses while a screen transition runs. At about 16 ms per frame, 400
			// ms closes the door after roughly 25 frames.
			if (!NWGame.Session.ScreenTransition.IsRunning && autoCloseInterval > 0)
			{
				autoCloseInterval -= gameTime.ElapsedGameTime.Milliseconds;

				if (autoCloseInterval <= 0)
				{
					Close();
				}
			}
		}

		[TinyProperty(CodingContext.Any)]
		public bool AutoClose
		{
			get { return autoClose; }
			set
			{
				if (value == autoClose)
				{
					return;
				}

				autoClose = value;

				// Turning auto-close on for a door that is already open restarts the full 400 ms
				// countdown.
				if (autoClose && IsOpen)
				{
					this.autoCloseInterval = autoCloseDuration;
				}
			}
		}

		public override bool CanConnect
		{
			// A locked door can still connect while the avatar is on the astral plane.
			get { return base.CanConnect && (LockKind == LockKind.None || NWGame.Session.Avatar != null && NWGame.Session.Avatar.Plane == Plane.Astral); }
		}

		public override bool CanInteract
		{
			// An open auto-closing door offers no interaction until it has closed again.
			get { return (IsOpen && AutoClose) ? false : base.CanInteract; }
		}

		[TinyMethod(CodingContext.Execution)]
		public virtual void Close()
		{
			if (IsOpen)
			{
				Vibrate();
				PlayCloseSound();
				IsOpen = false;
			}
		}

		public override float Depth
		{
			get { return base.Depth + BoundingBox.Height; }
		}

		[TinyProperty(CodingContext.ThingDeclaration)]
		public DoorKind DoorKind { get; set; }

		[PersistentProperty]
		[TinyProperty(CodingContext.Any)]
		public bool IsOpen
		{
			get { return isOpen; }
			set
			{
				if (value == isOpen)
				{
					return;
				}

				isOpen = value;

				if (isOpen)
				{
					PlayAnimation(OpenAnimationName, false);
				}
				else
				{
					PlayAnimation(ClosedAnimationName, false);
				}

				// Opening with auto-close on starts the 400 ms countdown. Closing, or opening
				// without auto-close, clears it, so an old countdown cannot close a door that was
				// opened again.
				if (isOpen && AutoClose)
				{
					autoCloseInterval = AutoClose ? autoCloseDuration : 0;
				}
				else
				{
					autoCloseInterval = 0;
				}
			}
		}

		[PersistentProperty]
		[TinyProperty(CodingContext.Any)]
		public LockKind LockKind { get; set; }

		[TinyMethod(CodingContext.Execution)]
		public virtual void Open()
		{
			if (IsOpen)
			{
				return;
			}

			// A locked door stays shut and responds with rumble, the locked sound and a horizontal
			// shake.
			if (LockKind != LockKind.None)
			{
				Vibrate();
				PlayLockedSound();
				ShakeHorizontally();
				return;
			}

			PlayOpenSound();
			IsOpen = true;
		}

		[TinyMethod(CodingContext.Execution)]
		public void PlayCloseSound()
		{
			// Only wooden doors have sound cues here, so any other DoorKind plays nothing.
			switch (DoorKind)
			{
				case DoorKind.Wooden:
					PlaySoundCue(SoundCueName.WoodenDoorClose);
					break;
			}
		}

		[TinyMethod(CodingContext.Execution)]
		public void PlayLockedSound()
		{
			switch (DoorKind)
			{
				case DoorKind.Wooden:
					PlaySoundCue(SoundCueName.WoodenDoorLocked);
					break;
			}
		}

		[TinyMethod(CodingContext.Execution)]
		public void PlayOpenSound()
		{
			switch (DoorKind)
			{
				case DoorKind.Wooden:
					PlaySoundCue(SoundCueName.WoodenDoorOpen);
					break;
			}
		}

		public override void ShakeHorizontally()
		{
			ShakeHorizontallyCore(new Microsoft.Xna.Framework.Vector2(0.3f, 0.1f), 66, 6);
		}
	}
}
