/*
 * Android application class that supplies the shared ManagementApp base with this app's splash
 * activity, an app id and the cross-platform app object it builds.
 */
using System;
using Android.App;
using Android.Runtime;
using ManagementBase;
using ManagementBase.Droid;

namespace Brilavia.Droid
{
    [Application]
    public class BrilaviaApp : ManagementApp
    {
        /// <summary>
        /// Xamarin.Android needs this constructor to wrap an existing Java application instance.
        /// </summary>
        public BrilaviaApp(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override Type GetSplashType() => typeof(SplashActivity);

        public override string HockeyAppId => "00000000000000000000000000000000";

        protected override SharedManagementApp CreateSharedApp() => new ZALDETORBrilaviaApp();
    }
}
