using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Xamarin.Forms;
using AndroidResource = AppCore.Droid.Resource;

namespace AppCore.InputForm
{
	/// <summary>
	/// Base for rows that show web content; the flag decides whether the user may interact with the
	/// page.
	/// </summary>
	public abstract class HtmlBaseItem : FormItem
	{
		protected bool userInteractionEnabled;

		public HtmlBaseItem(bool userInteractionEnabled) : base("html")
		{
			this.userInteractionEnabled = userInteractionEnabled;
		}
	}

	public class UrlItem : HtmlBaseItem
	{
		string url;

		public UrlItem(string url, bool userInteractionEnabled = false) : base (userInteractionEnabled)
		{
			this.url = url;
		}

		public string Url
		{
			get { return url; }
			set { url = value; }
		}

		public override int ViewType
		{
			get { return ViewTypes.IndexOf(typeof(UrlItem).ToString()); }
		}

		public override FormItem.ViewConnector CreateViewConnector(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container)
		{
			// The connector gets the current activity and not the inflater's context.
			return new UrlViewConnector(inflater.Inflate(AndroidResource.Layout.HtmlItem, container, false) as WebView, SharedApp.CurrentActivity);
		}
	}
}
