using System;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace AppCore.InputForm
{
	public interface KeyboardHideListener
	{
		void OnKeyboardHide();
	}

	/// <summary>
	/// An edit field that reports when the keyboard is hidden, so its text can be committed.
	/// </summary>
	public class ExtendedEditText : EditText, KeyboardHideListener
	{
		public event Action<EditText> KeyboardHide = delegate { };

		public ExtendedEditText(Context context) : base(context)
		{
		}

		public ExtendedEditText(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public void OnKeyboardHide()
		{
			KeyboardHide(this);
		}
	}
}
