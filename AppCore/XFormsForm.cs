/*
 * A Form whose name goes to the base and which holds a Xamarin.Forms View as its Content.
 */
using AppCore;
using AppCore.InputForm;
using Xamarin.Forms;

namespace AppCore
{
	public class XFormsForm : Form
	{
		public XFormsForm(string name)
			: base(name)
		{
		}

		public View Content { get; set; }
	}
}
