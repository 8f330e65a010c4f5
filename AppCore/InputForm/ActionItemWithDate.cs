/*
 * Extends the tappable row with a date string shown in a second text view of the same label
 * layout. The Date setter raises DateChanged only when the text actually differs. On attach, the
 * connector subscribes to that event, copies the current text once and makes the date view
 * visible. Detach reverses all three steps, so a layout later reused by a row without a date has
 * the date view hidden again.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Graphics;
using Android.Widget;
using Android.OS;
using Android.Text.Style;
using Android.Text;
using Java.Lang;
using AppCore.Droid;
namespace AppCore.InputForm
{
	public class ActionItemWithDate : ActionItem
	{
		string date = "";

		public event Action DateChanged = delegate { };


		public ActionItemWithDate(string name)
			: base(name)
		{
		}

		public string Date
		{
			get => date;
			set
			{
				// Assigning the same string twice fires DateChanged only once.
				if (date != value) {
					date = value;
					DateChanged();
				}
			}
		}

		public override int ViewType {
			get { return ViewTypes.IndexOf(typeof(ActionItemWithDate).ToString()); }
		}

		public override FormItem.ViewConnector CreateViewConnector(LayoutInflater inflater, ViewGroup container)
		{
			var layout = inflater.Inflate(Resource.Layout.LabelItem, container, false) as RelativeLayout;
			return new ViewConnector(layout);
		}

		protected class ViewConnector : ActionItem.ViewConnector
		{
			ActionItemWithDate item;

			public ViewConnector(RelativeLayout view)
				: base(view)
			{
			}

			protected override void Attach(FormItem target)
			{
				// The base attach runs first so the tap and enabled-state wiring is in place
				// before the date part is added.
				base.Attach(target);

				item = target as ActionItemWithDate;

				item.DateChanged += OnDateChanged;
				OnDateChanged();
				view.FindViewById(Resource.Id.item_date).Visibility = ViewStates.Visible;
			}

			protected override void Detach()
			{
				item.DateChanged -= OnDateChanged;
				item = null;
				view.FindViewById(Resource.Id.item_date).Visibility = ViewStates.Gone;

				base.Detach();
			}

			void OnDateChanged()
			{

				TextView textView = view.FindViewById(Resource.Id.item_date) as TextView;
				textView.Text = item.Date;
			}
		}
	}
}
