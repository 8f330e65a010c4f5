/*
 * Specializes the decimal entry item for number-pad keyboard input, reusing the same layout and
 * connector. The constructor overrides the keyboard type set by the base constructor. The
 * connector applies that type to the edit field, which is the layout's second child, as soon as it
 * is built. Input is still parsed as a double.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using AppCore.Droid;

namespace AppCore.InputForm
{
	[Serializable]
	public class NumberEntryItem : DoubleEntryItem
	{
		public NumberEntryItem(string name)
			: base(name)
		{
			KeyboardType = KeyboardTypes.NumberPad;
		}

		public override int ViewType => ViewTypes.IndexOf(typeof(NumberEntryItem).ToString());

		public override FormItem.ViewConnector CreateViewConnector(LayoutInflater inflater, ViewGroup container)
		{
			var layout = inflater.Inflate(Resource.Layout.DoubleEntryItem, container, false) as LinearLayout;
			return new ViewConnector(layout, KeyboardType);
		}

		protected class ViewConnector : DoubleEntryItem.ViewConnector
		{
			public ViewConnector(LinearLayout layout, KeyboardTypes keyboardType)
				: base(layout, keyboardType)
			{
				var editText = layout.GetChildAt(1) as EditText;
				// The base Attach assigns the same input type again on each attach.
				editText.InputType = keyboardType;
			}
		}
	}
}
