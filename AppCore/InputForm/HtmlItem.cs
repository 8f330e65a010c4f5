/*
 * Shows a fixed HTML string in a WebView row of an input form. The source is set once in the
 * constructor, and the setter throws on a second assignment. When a view is bound, the connector
 * loads the HTML with the app's asset folder as base URL, then hands over to the
 * HtmlBaseViewConnector attach logic. ClearCache empties the WebView cache through a temporary
 * WebView.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AppCore.Droid;
using AppCore.InputForm;
using AndroidX.Core.Text;
using PerpetualEngine.Storage;

namespace AppCore.InputForm
{
    public class HtmlItem : HtmlBaseItem
    {
        private string _source;
        public string Source
        {
            get => _source;
            private set 
            {
                // The first assignment passes because the field starts null; any later assignment
                // throws ArgumentException.
                if(_source != null)
                {
                    throw new System.ArgumentException("Do not set the Source twice. It will cause layout Bugs. See CFNAPP-1988");
                }
                _source = value;
            }
        }


        public HtmlItem(string source, bool userInteractionEnabled = false) : base(userInteractionEnabled)
        {
            Source = source;
            Enabled = false;
        }

        public override int ViewType { get { return ViewTypes.IndexOf(typeof(HtmlItem).ToString()); } }

        public override ViewConnector CreateViewConnector(LayoutInflater inflater, ViewGroup container)
        {
            var view = inflater.Inflate(Resource.Layout.HtmlItem, container, false) as WebView;
            return new HtmlViewConnector(view, SharedApp.CurrentActivity);
        }

        /// <summary>
        /// The WebView cache is per application, so clearing it through a throwaway instance
        /// affects all WebViews. The true argument also removes cached disk files, and the instance
        /// is destroyed right afterwards.
        /// </summary>
        public static void ClearCache() 
        {
            var newWebView = new WebView(SharedApp.Context);
            newWebView.ClearCache(true) ;
            newWebView.Destroy();
        }


        private class HtmlViewConnector : HtmlBaseViewConnector
        {
            public HtmlViewConnector(WebView view, Activity activity) : base(view, activity) { }

            protected override void Attach(FormItem target)
            {
                var sm = target as HtmlItem;
                this.item = sm;

                // The asset base URL lets relative images, styles and links in the HTML resolve to
                // bundled files. A null MIME type makes the WebView treat the data as text/html.
                view.LoadDataWithBaseURL("file:///android_asset/", sm.Source, null, "UTF-8", "");
                
                base.Attach(target);
            }
        }
    }
}
