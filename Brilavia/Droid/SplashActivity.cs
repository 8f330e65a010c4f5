/*
 * Launcher activity that gives the shared splash base this app's lettering and logo drawables and
 * the activity to open next.
 */
using System;
using Android.App;
using Android.Content.PM;

namespace Brilavia.Droid
{
    [Activity(Theme = "@android:style/Theme.NoTitleBar", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize )]
    public class SplashActivity : ManagementBase.Droid.SplashActivity {

        protected override int GetSchriftzugId() => Resource.Drawable.pelrenia_schriftzug;

        protected override int GetLogoId() => Resource.Drawable.pelrenia_logo;

        /// <summary>
        /// This resolves to Brilavia.Droid.MainActivity, not the ManagementBase.Droid base class.
        /// </summary>
        protected override Type GetMainActivityType() => typeof(MainActivity);
    }
}
