/*
 * An ActionItem that can show a marker icon. Setting Marked forwards the change to the current
 * connector, but only if that connector is this class's ViewConnector. Attach sets the icon font
 * and glyph and shows the marker according to Marked. Without a matching connector, nothing is
 * drawn until the next Attach reads Marked.
 */
using System;

using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace AppCore.InputForm
{
	public class MarkableActionItem : ActionItem
	{
		bool marked;

		class ViewConnector : ActionItem.ViewConnector
		{
			MarkableActionItem item;

			public ViewConnector(RelativeLayout view) : base(view)
			{
			}

			protected override void Attach(FormItem target)
			{
				// The base wiring runs first, and then the typed reference that UpdateMarked needs
				// is stored.
				base.Attach(target);
				item = target as MarkableActionItem;

				var iconView = View.FindViewById<TextView>(AppCore.Droid.Resource.Id.item_marker);
				iconView.Typeface = Typeface.CreateFromAsset(View.Context.Assets, LabelItem.IconFont + ".ttf");
				iconView.Text = AppIcon.merken_B.ToString();
				// Gone, unlike Invisible, frees the marker's space in the layout.
				iconView.Visibility = item.Marked ? ViewStates.Visible : ViewStates.Gone;
			}

			protected override void Detach()
			{
				base.Detach();
				item = null;
			}

			/// <summary>
			/// The item must still be attached here, because item.Marked is read.
			/// </summary>
			public void UpdateMarked()
			{
				var iconView = View.FindViewById<TextView>(AppCore.Droid.Resource.Id.item_marker);
				iconView.Visibility = item.Marked ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		public MarkableActionItem(string name) : base(name)
		{
		}

		public MarkableActionItem(string name, Action onTapped, bool isTappedAllowedWhenDisabled = false) : base(name, onTapped, isTappedAllowedWhenDisabled)
		{
		}

		public bool Marked
		{
			get { return this.marked; }
			set { this.marked = value; UpdateMarked(); }
		}

		public override int ViewType
		{
			get { return ViewTypes.IndexOf(typeof(MarkableActionItem).ToString()); }
		}

		public override FormItem.ViewConnector CreateViewConnector(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container)
		{
			var layout = inflater.Inflate(AppCore.Droid.Resource.Layout.ActionItemMarkable, container, false) as RelativeLayout;
			return new ViewConnector(layout);
		}

		void UpdateMarked()
		{
			// If the item has no current view, the value is only stored.
			if (this.CurrentConnector is ViewConnector connector)
			{
				connector.UpdateMarked();
			}
		}
	}
}
