/*
 * An action item whose tap flips IsSelected, and each change swaps the icon, sets Enabled to match
 * and calls SelectionChanged.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidResource = AppCore.Droid.Resource;

namespace AppCore.InputForm
{
	public class ToggleActionItem : ActionItem
	{
		public Action<bool> SelectionChanged = a => { };

		char icon;
		char iconSelected;
		bool selected;

		/// <summary>
		/// The name is the icon character. The true third argument is named
		/// isTappedAllowedWhenDisabled in MarkableActionItem's matching constructor, and the item
		/// starts with Enabled false.
		/// </summary>
		public ToggleActionItem(char icon, char iconSelected) : base(icon.ToString(), null, true)
		{
			this.Icon = this.icon = icon;
			this.iconSelected = iconSelected;

			Tapped += Toggle;

			Enabled = false;
		}

		void Toggle()
		{ 
			this.IsSelected = !this.selected;
		}

		public bool IsSelected
		{
			get { return this.selected; }
			set
			{
				// Setting the value it already has changes nothing and raises no callback.
				if (this.selected != value)
				{
					this.selected = value;
					Enabled = value;

					this.Icon = selected ? iconSelected : icon;

					this.SelectionChanged(this.selected);
				}
			}
		}
	}
}
