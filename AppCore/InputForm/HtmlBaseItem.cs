/*
 * Base class for form items drawn in a WebView, where userInteractionEnabled decides whether the
 * view can be clicked and focused. UrlItem is the concrete item: its connector loads the item's
 * Url each time it is attached, then applies the base settings.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using AndroidResource = AppCore.Droid.Resource;

namespace AppCore.InputForm
{
	public abstract class HtmlBaseItem : FormItem
	{
		protected bool userInteractionEnabled;

		/// <summary>
		/// Every item of this kind gets the base name "html".
		/// </summary>
		public HtmlBaseItem(bool userInteractionEnabled) : base("html")
		{
			this.userInteractionEnabled = userInteractionEnabled;
		}

		protected class HtmlBaseViewConnector : FormItem.ViewConnector
		{
			protected WebView view;
			protected HtmlBaseItem item;
			protected Android.App.Activity activity;

			public HtmlBaseViewConnector(WebView view, Android.App.Activity activity)
			{
				this.view = view;
				this.activity = activity;
			}

			protected override void Attach(FormItem target)
			{
				item = target as HtmlBaseItem;
				// Clickable and Focusable are both set from the same flag.
				view.Clickable = view.Focusable = item.userInteractionEnabled;
			}

			protected override void Detach()
			{
				item = null;
			}

			public override View View => view;
		}

		protected class UrlViewConnector : HtmlBaseViewConnector
		{
			public UrlViewConnector(WebView view, Android.App.Activity activity) : base(view, activity) { }

			protected override void Attach(FormItem target)
			{
				// The target must be a UrlItem. The URL is read only on Attach, so changing Url
				// later has no effect until the next attachment.
				view.LoadUrl((target as UrlItem).Url);
				base.Attach(target);
			}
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
			// The activity passed along is whichever one is current when the connector is created.
			return new UrlViewConnector(inflater.Inflate(AndroidResource.Layout.HtmlItem, container, false) as WebView, SharedApp.CurrentActivity);
		}
	}
}
