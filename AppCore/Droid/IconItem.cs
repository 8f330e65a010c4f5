/*
 * Declares an empty abstract base type in the Android namespace, with no members or behavior.
 */
using Android.App;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Util;
using Android.Views;
using Android.Widget;
using AppCore;
using AppCore.Geo;
using AppCore.InputForm;

namespace AppCore.Droid
{
    using static AppCore.Droid.Resource.Layout;

    public abstract class IconItem
    {
    }
}
