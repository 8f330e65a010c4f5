/*
 * Defines a serializable form item holding a DateTime, plus a connector that shows the item's
 * name, an optional icon glyph and the short-date text, and opens a date picker when tapped.
 * Setting Value tags an unspecified kind as UTC and raises ValueChanged every time, and the
 * connector redraws on that event. The picked date comes back through the same setter, so the row
 * refreshes itself. DateItem and TimeItem add nothing beyond their own type names.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Graphics;
using Android.OS;
using AppCore.Droid;

namespace AppCore.InputForm
{
	[Serializable]
	public class DateTimeItem : IconItem
	{
		public DateTime Value {
			get { return value; }
			set {
				this.value = value;
				// Only the kind tag changes and the clock value stays the same, so 14:00 with an
				// unspecified kind becomes 14:00 UTC.
				if (this.value.Kind == DateTimeKind.Unspecified) {
					this.value = DateTime.SpecifyKind(this.value, DateTimeKind.Utc);
				}
				// Raised even when the new value equals the old one.
				ValueChanged(this);
			}
		}

		DateTime value = DateTime.Now;

		[field: NonSerialized]
		public event Action<DateTimeItem> ValueChanged = delegate { };

		public DateTimeItem(string name)
			: base(name)
		{
			// DateTime.Now has the local kind, so the UTC tagging in the setter does not apply
			// here.
			Value = DateTime.Now;
		}

		/// <summary>
		/// "d" is the current culture's short-date pattern, so this text differs by locale.
		/// </summary>
		public string LocalizedValue => Value.ToString("d");

		public override void OnDeserialization(Object sender)
		{
			base.OnDeserialization(sender);
			ValueChanged = delegate { };
		}

		public override int ViewType {
			get { return ViewTypes.IndexOf(typeof(DateTimeItem).ToString()); }
		}

		public override FormItem.ViewConnector CreateViewConnector(LayoutInflater inflater, ViewGroup container)
		{
			var layout = inflater.Inflate(Resource.Layout.DateTimeItem, container, false) as LinearLayout;
			return new ViewConnector(layout);
		}

		class ViewConnector : FormItem.ViewConnector
		{
			DateTimeItem item;
			LinearLayout view;
			Action<DateTimeItem> OnValueChanged;

			public ViewConnector(LinearLayout view)
			{
				this.view = view;
				// Applied once at construction because the clickable look does not depend on the
				// bound item.
				PelreniaTheme.ApplyClickableLook(view.FindViewById<TextView>(Resource.Id.item_title));
			}

			protected override void Attach(FormItem target)
			{
				this.item = target as DateTimeItem;
				UpdateContent();
				item.ValueChanged += OnValueChanged = (DateTimeItem s) => UpdateContent();
				view.Click += OpenDialog;
			}

			protected override void Detach()
			{
				view.Click -= OpenDialog;
				item.ValueChanged -= OnValueChanged;
				item = null;
			}

			public override View View {
				get { return view; }
			}

			void UpdateContent()
			{
				var title = view.FindViewById<TextView>(Resource.Id.item_title);
				var titleContent = new SpannableString(item.Name);
				// The plain name is set first so that a row without an icon shows only the name.
				title.TextFormatted = titleContent;

				if (item.Icon != null) {
					// The spaces separate the glyph from the name; both spans cover only index 0,
					// so only the first UTF-16 unit gets the icon typeface and the 1.3 size.
					var iconWithSpace = new SpannableString(item.Icon + "   ");
					var iconTypeface = Typeface.CreateFromAsset(View.Context.Assets, LabelItem.IconFont + ".ttf");
					iconWithSpace.SetSpan(new PelreniaTypefaceSpan(iconTypeface), 0, 1, SpanTypes.InclusiveExclusive);
					iconWithSpace.SetSpan(new RelativeSizeSpan(1.3f), 0, 1, SpanTypes.InclusiveExclusive);
					title.TextFormatted = TextUtils.ConcatFormatted(iconWithSpace, titleContent);
				}

				var summary = view.FindViewById<TextView>(Resource.Id.item_summary);
				var summaryContent = item.LocalizedValue;

				if (string.IsNullOrEmpty(summaryContent)) {
					summary.Visibility = ViewStates.Gone;
				} else {
					summary.Text = summaryContent;
				}
			}

			void OpenDialog(object s, EventArgs e)
			{
				// This needs the parent form to have a fragment with an activity; the picker opens
				// at the item's current value.
				var dialog = new DatePickerFragment(item.ParentForm.Fragment.Activity, item.Value);

				dialog.Show(item.ParentForm.Fragment.ChildFragmentManager, null);
				// Each pick is written through Value, which raises ValueChanged and redraws the
				// row.
				dialog.PickedDateChanged += () => {
					item.Value = dialog.PickedDate;
				};
			}
		}
	}

	[Serializable]
	public class DateItem : DateTimeItem
	{
		public DateItem(string name)
			: base(name)
		{
		}
	}

	[Serializable]
	public class TimeItem : DateTimeItem
	{
		public TimeItem(string name)
			: base(name)
		{
		}
	}
}
