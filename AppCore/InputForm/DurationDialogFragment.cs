using System;
using Android.App;
using Android.OS;

namespace AppCore.InputForm
{
	public interface IDurationItem
	{
		TimeSpan DurationValue { get; set; }
	}

	/// <summary>
	/// Lets the user set the hours and minutes of a duration; whole days are kept.
	/// </summary>
	public class DurationDialogFragment : AndroidX.Fragment.App.DialogFragment
	{
		IDurationItem item;

		public DurationDialogFragment(IDurationItem item)
		{
			this.item = item;
		}

		public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			var duration = item.DurationValue;
			return new TimePickerDialog(Activity, (sender, e) => item.DurationValue = new TimeSpan(duration.Days, e.HourOfDay, e.Minute, 0), duration.Hours, duration.Minutes, true);
		}
	}
}
