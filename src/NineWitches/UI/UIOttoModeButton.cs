using Microsoft.Xna.Framework;

namespace NineWitches.UI
{
	/// <summary>
	/// Represents a menu button that toggles the otto mode.
	/// </summary>
	public sealed class UIOttoModeButton : UIBooleanButton
	{
		public UIOttoModeButton(UIMenuGroup group)
			: base(group, MenuButtonKind.OttoMode)
		{
			Description = "Menu.Buttons.OttoModeDescription";
		}

		protected override bool SwitchValue()
		{
			// Returns the new state after the toggle.
			var newValue = !NWGame.OttoMode;
			NWGame.OttoMode = newValue;
			return newValue;
		}

		public override bool CurrentValue => NWGame.OttoMode;
	}
}
