/*
 * Cycles the session's combat difficulty through the enum names, wrapping at both ends, and shows
 * the localized name of the current difficulty in the button label.
 */
using System;
using System.Collections.Generic;
using SylaTo;
using TinyEngine;

namespace NineWitches.UI
{
	public sealed class UICombatDifficultyButton : UIValueMenuButton<CombatDifficulty>
	{
		private readonly string[] values;
		public UICombatDifficultyButton(UIMenuGroup menuGroup)
			: base(menuGroup, MenuButtonKind.CombatDifficulty, null) => values = Enum.GetNames(typeof(CombatDifficulty));

		protected override void OnInvalidate()
		{
			base.OnInvalidate();
			// Without a session, the label is left as the base invalidation set it.
			if (NWGame.Session != null)
			{
				var text = TextRepository.GetValue("Misc." + NWGame.Session.CombatDifficulty.ToString());
				Text = GetButtonLabel() + " <" + text + ">";
			}
		}

		protected override bool OnNextValue()
		{
			var list = new List<string>(values);
			var i = list.IndexOf(NWGame.Session.CombatDifficulty.ToString());
			// If the current difficulty's name is not found, nothing changes and false is
			// returned.
			if (i == -1)
				return false;
			// The index wraps to the first name. For example, with 3 names, index 2 becomes 0.
			if (i == list.Count - 1)
				i = 0;
			else
				i++;

			if (Enum.TryParse(values[i], out CombatDifficulty result))
				NWGame.Session.CombatDifficulty = result;
			return true;
		}

		protected override bool OnPreviousValue()
		{
			var list = new List<string>(values);
			var i = list.IndexOf(NWGame.Session.CombatDifficulty.ToString());
			if (i == -1)
				return false;
			// The index wraps to the last name. For example, with 3 names, index 0 becomes 2.
			if (i == 0)
				i = list.Count - 1;
			else
				i--;

			if (Enum.TryParse(values[i], out CombatDifficulty result))
				NWGame.Session.CombatDifficulty = result;
			return true;
		}

		/// <summary>
		/// The value is read from the session every time; the button keeps no copy.
		/// </summary>
		public override CombatDifficulty CurrentValue => NWGame.Session.CombatDifficulty;
	}
}
