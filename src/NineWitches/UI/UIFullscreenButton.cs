/*
 * Toggles between fullscreen and windowed mode. Switching to windowed needs a display mode; when
 * none is found, the error sound plays and false is returned.
 */
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches.UI
{
	/// <summary>
	/// Represents a menu button that toggles the window mode from window to fullscreen.
	/// </summary>
	public sealed class UIFullscreenButton : UIBooleanButton
	{
		public UIFullscreenButton(UIMenuGroup group)
			: base(group, MenuButtonKind.Fullscreen)
		{
		}

		protected override bool SwitchValue()
		{
			var result = true;
			if (!CurrentValue)
			{
				TinyGame.Instance.SwitchToFullScreen();
			}
			else
			{
				// This display mode is only needed when leaving fullscreen.
				var dm = NWGame.Instance.GetDisplayModeForWindowedMode();
				if (dm == null)
				{
					NWGame.PlayMenuSound(MenuSoundName.InputError);
					result = false;
				}
				else
				{
					TinyGame.Instance.SwitchToWindowedMode(dm);
				}
			}

			return result;
		}

		/// <summary>
		/// The value comes from the graphics device manager, so the label follows the real window
		/// state.
		/// </summary>
		public override bool CurrentValue => TinyGame.Instance.Graphics.IsFullScreen;
	}
}
