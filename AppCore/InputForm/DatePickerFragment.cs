/*
 * Shows the platform date picker as a dialog fragment, keeps the chosen date in PickedDate with
 * the earlier time of day, raises PickedDateChanged after each pick, and closes itself when the
 * host pauses.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace AppCore.InputForm
{
	public class DatePickerFragment : AndroidX.Fragment.App.DialogFragment
	{
		Context context;
		FormItem item;

		public DateTime PickedDate { get; private set; }
		public event Action PickedDateChanged = () => { };

		public DatePickerFragment(Context context, DateTime date)
		{
			this.context = context;
			// ToLocalTime treats a DateTimeKind.Unspecified value as UTC, while a Local value
			// stays as it is.
			this.PickedDate = date.ToLocalTime();
		}

		public override Android.App.Dialog OnCreateDialog(Bundle savedState)
		{
			// Android's picker counts months from zero, so a January date is passed as 0.
			return new DatePickerDialog(context, DatePickerCallback, PickedDate.Year , PickedDate.Month - 1, PickedDate.Day);
		}

		void DatePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
		{
			// Only the date part comes from the picker, and the old hour, minute and second are
			// kept.
			PickedDate = new DateTime(e.Date.Year, e.Date.Month, e.Date.Day, PickedDate.Hour, PickedDate.Minute, PickedDate.Second, DateTimeKind.Local);
			PickedDateChanged();
		}

		public override void OnPause()
		{
			base.OnPause();
			Dismiss();
		}
	}
}
