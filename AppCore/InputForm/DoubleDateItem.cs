/*
 * A form item that shows two labelled dates side by side, and each date opens its own date picker
 * when tapped. A pick is written back through LeftDate or RightDate. Their setters raise the
 * matching change event, and the attached view connector uses it to rewrite the date text. Attach
 * wires click and change handlers and Detach removes them. A connector must be detached before it
 * is attached to another item, or the handlers are added twice.
 */
using System;
using BraroNia.Droid.InputForm;
using AndroidResource = AppCore.Droid.Resource;
using Android.Graphics;

namespace AppCore.InputForm
{
	public class DoubleDateItem : FormItem
	{
		/// <summary>
		/// Each event starts with an empty delegate, so the setters can raise it without a null
		/// check.
		/// </summary>
		public new event Action LeftDateValueChanged = () => { };
		public event Action RightDateValueChanged = () => { };

		DateTime leftDate = DateTime.Now;
		DateTime rightDate = DateTime.Now;

		public DateTime LeftDate
		{
			get { return leftDate; }
			set
			{
				leftDate = value;
				LeftDateValueChanged();
			}
		}

		public DateTime RightDate
		{
			get { return rightDate; }
			set
			{
				rightDate = value;
				RightDateValueChanged();
			}
		}

		public String LeftDateLabel { get; set; }
		public String RightDateLabel { get; set; }

		/// <summary>
		/// The base name is empty. The setters raise the change events here as well, but no
		/// connector has subscribed yet.
		/// </summary>
		public DoubleDateItem(string leftDateLabel, DateTime leftDate, string rightDateLabel, DateTime rightDate)
			: base("")
		{
			LeftDateLabel = leftDateLabel;
			LeftDate = leftDate;
			RightDateLabel = rightDateLabel;
			RightDate = rightDate;
		}

		public override string ToString()
		{
			return $"{LeftDateLabel}: {LeftDate}, {RightDateLabel}: {RightDate}";
		}

		public override int ViewType
		{
			// The view type is the position of this class's full name in ViewTypes.
			get { return ViewTypes.IndexOf(typeof(DoubleDateItem).ToString()); }
		}

		public override FormItem.ViewConnector CreateViewConnector(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container)
		{
			// With attachToRoot false, the container only supplies layout parameters and the
			// inflated row is not added to it.
			return new ViewConnector(inflater.Inflate(AndroidResource.Layout.DatumDauerItem, container, false) as Android.Widget.LinearLayout);
		}

		protected class ViewConnector : FormItem.ViewConnector
		{
			Android.Widget.LinearLayout layout;
			DoubleDateItem doubleDateItem;

			Android.Widget.LinearLayout leftDateLayout;
			Android.Widget.LinearLayout rightDateLayout;
			Android.Views.View centerView;

			DatePickerFragment leftDatePicker;
			DatePickerFragment rightDatePicker;

			public ViewConnector(Android.Widget.LinearLayout layout)
			{
				this.layout = layout;

				// The halves are looked up once, because they stay with the connector across
				// attachments.
				leftDateLayout = layout.FindViewById<Android.Widget.LinearLayout>(AndroidResource.Id.item_layout_date);
				rightDateLayout = layout.FindViewById<Android.Widget.LinearLayout>(AndroidResource.Id.item_layout_duration);				
				centerView = layout.FindViewById(AndroidResource.Id.item_layout_center);
			}

			protected override void Attach(FormItem item)
			{
				doubleDateItem = item as DoubleDateItem;

				SetBackgroundColors();

				// The icon font is loaded from the assets on every Attach.
				var iconFont = Typeface.CreateFromAsset(View.Context.Assets, LabelItem.IconFont + ".ttf");

				// ICON 1
				var icon1 = layout.FindViewById<Android.Widget.TextView>(AndroidResource.Id.item_icon1);
				icon1.Typeface = iconFont;
				icon1.Text = AppIcon.pflanzenbau_datum_L.ToString();

				// DATUM 1
				var text1 = layout.FindViewById<Android.Widget.TextView>(AndroidResource.Id.item_date_text1);
				text1.Text = doubleDateItem.LeftDateLabel;

				var text2 = layout.FindViewById<Android.Widget.TextView>(AndroidResource.Id.item_date_text2);
				// ToShortDateString formats with the current culture.
				text2.Text = doubleDateItem.LeftDate.ToShortDateString();

				// ICON 2
				var icon2 = layout.FindViewById<Android.Widget.TextView>(AndroidResource.Id.item_icon2);
				icon2.Typeface = iconFont;
				icon2.Text = AppIcon.pflanzenbau_datum_L.ToString();

				// DATUM 2
				var text3 = layout.FindViewById<Android.Widget.TextView>(AndroidResource.Id.item_duration_text1);
				text3.Text = doubleDateItem.RightDateLabel;

				var text4 = layout.FindViewById<Android.Widget.TextView>(AndroidResource.Id.item_duration_text2);
				text4.Text = doubleDateItem.RightDate.ToShortDateString();

				// These four subscriptions are exactly the ones that Detach removes.
				this.leftDateLayout.Click += LeftDateClicked;
				doubleDateItem.LeftDateValueChanged += UpdateLeftDate;

				this.rightDateLayout.Click += RightDateClicked;
				doubleDateItem.RightDateValueChanged += UpdateRightDate;
			}

			void SetBackgroundColors()
			{
				var light = SharedApp.GetColor(AndroidResource.Color.lighterdarkgray);
				layout.SetBackgroundColor(light);
				leftDateLayout.SetBackgroundColor(light);
				rightDateLayout.SetBackgroundColor(light);
				centerView.SetBackgroundColor(Android.Graphics.Color.White);
			}

			void LeftDateClicked(object sender, EventArgs e)
			{
				// Each tap creates a new picker in the form fragment's child fragment manager. The
				// callback checks for null because Detach clears doubleDateItem while a picker can
				// still be open. Setting LeftDate raises LeftDateValueChanged, and UpdateLeftDate
				// then redraws the text.
				leftDatePicker = new DatePickerFragment(doubleDateItem.ParentForm.Fragment.Activity, doubleDateItem.LeftDate);
				leftDatePicker.Show(doubleDateItem.ParentForm.Fragment.ChildFragmentManager, null);
				leftDatePicker.PickedDateChanged += () => { if (doubleDateItem == null) return; doubleDateItem.LeftDate = leftDatePicker.PickedDate; };
				return;
			}

			void RightDateClicked(object sender, EventArgs e)
			{
				// Same flow as the left side, but the picker is kept in a local variable that the
				// callback captures.
				var picker = new DatePickerFragment(doubleDateItem.ParentForm.Fragment.Activity, doubleDateItem.RightDate);
				picker.Show(doubleDateItem.ParentForm.Fragment.ChildFragmentManager, null);
				picker.PickedDateChanged += () => { if (doubleDateItem == null) return; doubleDateItem.RightDate = picker.PickedDate; };
                return;
            }

            void UpdateLeftDate()
			{
				// The text view is looked up again on every change instead of being cached.
				var text2 = layout.FindViewById<Android.Widget.TextView>(AndroidResource.Id.item_date_text2);
				text2.Text = doubleDateItem.LeftDate.ToShortDateString();
			}

			void UpdateRightDate()
			{
				var text4 = layout.FindViewById<Android.Widget.TextView>(AndroidResource.Id.item_duration_text2);
				text4.Text = doubleDateItem.RightDate.ToShortDateString();
			}

			/// <summary>
			/// Removes the handlers before the item is cleared, because the unsubscription needs
			/// it. The layouts stay, so the connector can be attached to another item.
			/// </summary>
			protected override void Detach()
			{
				// The item is cleared last, because the unsubscription lines above still read it.
				doubleDateItem.LeftDateValueChanged -= UpdateLeftDate;
				doubleDateItem.RightDateValueChanged -= UpdateRightDate;
				leftDateLayout.Click -= LeftDateClicked;
				rightDateLayout.Click -= RightDateClicked;

				doubleDateItem = null;
			}

			public override Android.Views.View View => layout;
		}
	}
}
