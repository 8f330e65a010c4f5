/*
 * A drawer layout that can be pinned open. While DrawerOpenFixed is true it never intercepts touch
 * events, so they reach child views instead of being taken over for drawer dragging.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.DrawerLayout.Widget;

namespace AppCore.Droid
{
    using static Resource.Layout;

    public class TabletDrawerLayout : DrawerLayout
    {
        public bool DrawerOpenFixed;

        public TabletDrawerLayout(Context context) : base(context)
        {

        }

        public TabletDrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        public TabletDrawerLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {

        }

        protected TabletDrawerLayout(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // The base call runs even when pinned, so the drawer still sees every event before its
            // result is discarded.
            var v = base.OnInterceptTouchEvent(ev);
            if(DrawerOpenFixed)
            {
                return false;
            }
            else
            {
                return v;
            }
        }
    }
}
