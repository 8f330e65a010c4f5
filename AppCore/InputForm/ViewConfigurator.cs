using Android.Graphics;
using Android.Views;

namespace AppCore.InputForm
{
	/// <summary>
	/// Prepares a form fragment's view before its list is filled.
	/// </summary>
	public static class ViewConfigurator
	{
		public static void Apply(FormFragment fragment, View view)
		{
			view.SetBackgroundColor(Color.White);
		}
	}
}
