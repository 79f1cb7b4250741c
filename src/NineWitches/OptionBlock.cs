/*
 * Ordered list of dialogue options owned by a named block and its Script. It keeps a snapshot of
 * the options whose IsAvailable is true, and every insert, replace, removal or clear rebuilds that
 * snapshot. The id-based helpers search the list in order and act on the first option with a
 * matching id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
	public sealed class OptionBlock : Collection<Option>
	{
		public OptionBlock(string name, Script script)
		{
			Name = name ?? throw new ArgumentNullException(nameof(name));
			Script = script ?? throw new ArgumentNullException(nameof(script));
			Invalidate();
		}

		#region Overrides

		protected override void ClearItems()
		{
			base.ClearItems();
			Invalidate();
		}

		/// <summary>
		/// Add and Insert route through this override, so the snapshot is also rebuilt for options
		/// created by the helpers below.
		/// </summary>
		protected override void InsertItem(int index, Option item)
		{
			base.InsertItem(index, item);
			Invalidate();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			Invalidate();
		}

		protected override void SetItem(int index, Option item)
		{
			base.SetItem(index, item);
			Invalidate();
		}

		#endregion

		public Option Add(int id, string text, OptionSettings settings, InteractiveThing emitter, string[] tagConstraints, int[] requiredOptions, int requiredHits)
		{
			var op = new Option(this, id, text, settings, emitter, tagConstraints, requiredOptions, requiredHits);
			base.Add(op);
			return op;
		}

		public ReadOnlyCollection<Option> AvailableOptions { get; private set; }

		public Option GetOption(int id)
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i].Id == id)
					return this[i];
			}
			return null;
		}

		public int HitCount { get; set; }

		public int IndexOf(int id)
		{
			var op = GetOption(id);
			return op != null ? IndexOf(op) : -1;
		}

		public Option Insert(int index, int id, string text, OptionSettings settings, InteractiveThing emitter, string[] tagConstraints, int[] requiredOptions, int requiredHits)
		{
			var op = new Option(this, id, text, settings, emitter, tagConstraints, requiredOptions, requiredHits);
			base.Insert(index, op);
			return op;
		}

		/// <summary>
		/// Public because availability can change without any list mutation. Such a change does not
		/// show in AvailableOptions until this runs again.
		/// </summary>
		public void Invalidate()
		{
			var list = new List<Option>();
			for (int i = 0; i < Count; i++)
			{
				if (this[i].IsAvailable)
					list.Add(this[i]);
			}
			AvailableOptions = new ReadOnlyCollection<Option>(list);
		}
		

		public bool IsEmpty
		{
			get
			{
				// A block counts as empty when nothing is available, or when the only option left
				// just quits or pops the block, leaving nothing real to choose.
				if (AvailableOptions.Count == 0)
					return true;

				if (AvailableOptions.Count == 1)
				{
					var setting = AvailableOptions[0].Settings;
					return setting.HasFlag(OptionSettings.Quit) || setting.HasFlag(OptionSettings.PopBlock);
				}

				return false;
			}
		}

		public string Name { get; private set; }

		public bool Remove(int id)
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i].Id == id)
				{
					RemoveAt(i);
					return true;
				}
			}
			return false;
		}

		public Script Script { get; private set; }

		public void Shuffle()
		{
			// A trailing Quit or PopBlock option is taken out before shuffling and appended
			// afterwards, so it stays last. Any other last item is shuffled with the rest.
			var lastItem = this[Count - 1].Settings.HasFlag(OptionSettings.Quit) || this[Count - 1].Settings.HasFlag(OptionSettings.PopBlock) ? this[Count - 1] : null;
			Remove(lastItem);
			GameHelper.Shuffle<Option>(this);
			if (lastItem != null)
				Add(lastItem);
		}
	}
}
