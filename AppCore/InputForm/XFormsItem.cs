/*
 * Row holding a Xamarin.Forms Layout that displays as a plain label with fixed texts.
 */
using Xamarin.Forms;

namespace AppCore.InputForm
{
	public class XFormsItem:LabelItem
	{
		public Layout Layout;
		public XFormsItem(Layout customLayout):base("Xamarin.Forms Item", "Not yet implemented")
		{
			Layout = customLayout;
		}
	}


}
