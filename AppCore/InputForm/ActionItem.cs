/*
 * Defines a serializable form row that runs a callback when tapped, plus the connector that binds
 * it to an inflated label layout. On attach, the connector subscribes to the item's enabled-state
 * changes and syncs once right away. Each sync removes the click handler and adds it back only
 * while the item is enabled, then switches the title between the clickable and disabled looks.
 * Detach undoes both subscriptions and drops the item reference.
 */
using System;
using Android.Widget;
using Android.Views;
using Java.Lang;
using AppCore.Droid;


namespace AppCore.InputForm
{
	[Serializable]
	public class ActionItem : LabelItem
	{
		[NonSerialized]
		public Action Tapped = delegate { };

		[NonSerialized]
		public Action TappedWhileDisabled = delegate { };

		public ActionItem(string name)
			: base(name)
		{
			Enabled = true;
		}

		public ActionItem(string name, Action onTapped, bool isTappedAllowedWhenDisabled = false)
			: base(name)
		{
			Tapped = onTapped;

			if (isTappedAllowedWhenDisabled) {
				// The lambda reads Tapped when it is called, so a callback assigned to Tapped
				// later is also the one that runs while disabled.
				TappedWhileDisabled = () => Tapped();
			}

			Enabled = true;
		}

		public override int ViewType {
			get { return ViewTypes.IndexOf(typeof(ActionItem).ToString()); }
		}

		public override FormItem.ViewConnector CreateViewConnector(LayoutInflater inflater, ViewGroup container)
		{
			var layout = inflater.Inflate(Resource.Layout.LabelItem, container, false) as RelativeLayout;
			return new ViewConnector(layout);
		}
				
		protected class ViewConnector : LabelItem.ViewConnector
		{
			private ActionItem item;

			private EventHandler ExecuteTap;
		
			public ViewConnector(RelativeLayout view)
				: base(view)
			{
			}

			protected override void Attach(FormItem target)
			{
				base.Attach(target);

				item = target as ActionItem;
				// A new delegate is made on each attach and kept in a field so Detach and
				// UpdateEnabled can remove exactly this instance.
				ExecuteTap = (a, b) => item.Tapped();

				item.EnabledChanged += UpdateEnabled;

				UpdateEnabled();
			}

			protected override void Detach()
			{
				view.Click -= ExecuteTap;
				item.EnabledChanged -= UpdateEnabled;
				item = null;

				base.Detach();
			}

			private void UpdateEnabled()
			{
				// Removing first keeps the handler from being added twice when the enabled state
				// is reported again; removing a handler that is not attached has no effect.
				view.Click -= ExecuteTap;

				if (item.Enabled) {
					view.Click += ExecuteTap;
				}

				var label = view.FindViewById<TextView>(Resource.Id.item_title);
				if (item.Enabled) {
					PelreniaTheme.ApplyClickableLook(label);
				} else {
					PelreniaTheme.ApplyClickableDisabledLook(label);
				}
			}
		}
	}
}
