/*
 * A selectable item in Selection style that can also show a marker icon. The Marked setter pushes
 * the new state to the current connector when it is this class's ViewConnector. Otherwise the
 * state waits until Attach reads it.
 */
using System;

using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace AppCore.InputForm
{
	public class MarkableSelectableItem : SelectableItem
	{
		bool marked;

		class ViewConnector : SelectableItem.ViewConnector
		{
			MarkableSelectableItem item;

			public ViewConnector(RelativeLayout view) : base(view)
			{
			}

			protected override void Attach(FormItem target)
			{
				// The base Attach runs before the marker is set up.
				base.Attach(target);
				item = target as MarkableSelectableItem;

				var iconView = View.FindViewById<TextView>(AppCore.Droid.Resource.Id.item_marker);
				iconView.Typeface = Typeface.CreateFromAsset(View.Context.Assets, LabelItem.IconFont + ".ttf");
				iconView.Text = AppIcon.merken_B.ToString();
				// When not marked, the icon is Gone and takes up no room.
				iconView.Visibility = item.Marked ? ViewStates.Visible : ViewStates.Gone;
			}

			protected override void Detach()
			{
				base.Detach();
				item = null;
			}

			public void UpdateMarked()
			{
				var iconView = View.FindViewById<TextView>(AppCore.Droid.Resource.Id.item_marker);
				// This relies on Attach having set item, and is reached only through the outer
				// UpdateMarked.
				iconView.Visibility = item.Marked ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		/// <summary>
		/// The selection style is always SelectionStyle.Selection.
		/// </summary>
		public MarkableSelectableItem(string name, object data) : base(name, data, SelectionStyle.Selection)
		{
		}

		public bool Marked
		{
			get { return this.marked; }
			set { this.marked = value; UpdateMarked(); }
		}

		public override int ViewType
		{
			get { return ViewTypes.IndexOf(typeof(MarkableSelectableItem).ToString()); }
		}

		public override FormItem.ViewConnector CreateViewConnector(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container)
		{
			var layout = inflater.Inflate(AppCore.Droid.Resource.Layout.SelectableItemMarkable, container, false) as RelativeLayout;
			return new ViewConnector(layout);
		}

		void UpdateMarked()
		{
			// The update is skipped when the item is not displayed.
			if (this.CurrentConnector is ViewConnector connector)
			{
				connector.UpdateMarked();
			}
		}
	}
}
