/*
 * An info panel that builds a LinearLayout inside the container given to SetContainer, starts it
 * hidden, and lets callers hide or toggle it. SetContainer must run before IsVisible, Hide or
 * ToggleInfo, because content is null until then.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AppCore.Map
{
    using static AppCore.Droid.Resource.Layout;

    public class InfoArea
    {
        protected LinearLayout content;
        ViewGroup container;

        public InfoArea()
        {
        }

        public bool IsVisible => content.Visibility == ViewStates.Visible;

        public void SetContainer(ViewGroup view)
        {
            container = view;
            CreateContent();
            container.AddView(content);
        }

        /// <summary>
        /// Subclasses may override this; container is already set when it runs, because
        /// SetContainer assigns it first.
        /// </summary>
        protected virtual void CreateContent()
        {
            content = new LinearLayout(container.Context);
            // 20 pixels of padding above and below the panel content.
            content.SetPadding(0, 20, 0, 20);
            Hide();
        }

        public void Hide()
        {
            this.content.Visibility = ViewStates.Gone;
        }

        public void ToggleInfo()
        {
            if (content.Visibility == ViewStates.Gone)
                content.Visibility = ViewStates.Visible;
            else content.Visibility = ViewStates.Gone;
        }
    }
}
