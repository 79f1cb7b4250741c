/*
 * Base class for menu options that cycle a value. The public NextValue and PreviousValue call the
 * subclass hooks, then invalidate the menu group so labels are rebuilt, and return the hook's
 * result.
 */
using System;
using TinyEngine;

namespace NineWitches.UI
{
	public abstract class UIValueMenuButton<T> : UIMenuOption, Menu.IValueChanger
	{
		protected abstract bool OnNextValue();
		protected abstract bool OnPreviousValue();
		public abstract T CurrentValue { get; }

		protected UIValueMenuButton(UIMenuGroup menuGroup, MenuButtonKind buttonKind, Action action)
			: base(menuGroup, buttonKind, action)
		{
		}

		public bool NextValue()
		{
			var result = OnNextValue();
			// The group is invalidated even when the hook returns false.
			MenuGroup.Invalidate();
			return result;
		}

		public bool PreviousValue()
		{
			var result = OnPreviousValue();
			MenuGroup.Invalidate();
			return result;
		}
	}
}
