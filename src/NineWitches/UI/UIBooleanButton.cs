/*
 * Yes/no menu button. Both next and previous flip the value through SwitchValue, and the label
 * gets the localized Yes or No appended.
 */
using TinyEngine;

namespace NineWitches.UI
{
	public abstract class UIBooleanButton : UIValueMenuButton<bool>
	{
		protected abstract bool SwitchValue();
		protected UIBooleanButton(UIMenuGroup menuGroup, MenuButtonKind buttonKind)
			: base(menuGroup, buttonKind, null)
		{
		}

		protected override void OnInvalidate()
		{
			base.OnInvalidate();
			var value = CurrentValue ? "Misc.Yes" : "Misc.No";
			// This appends to the Text already set by the base invalidation.
			Text = Text + " <" + TextRepository.GetValue(value) + ">";
		}

		protected override bool OnNextValue()
		{
			// SwitchValue's result is ignored, so both directions always report true.
			SwitchValue();
			return true;
		}

		protected override bool OnPreviousValue()
		{
			SwitchValue();
			return true;
		}
	}
}
