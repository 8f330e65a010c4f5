/*
 * Form activity shown while the data center finishes initializing. Once the data center reports
 * completion, the stashed data is applied and the activity type carried in the form's Data is
 * started. The completion handler is attached only while the activity is resumed, and it detaches
 * itself on the first call so the next activity starts once.
 */
using System;
using AppCore.Droid;
using Android.App;
using AppCore;
using Android.Content;
using Android.OS;
using Android.Content.PM;

namespace ManagementBase.Droid
{
    [Activity(Theme = "@style/Theme.Pelrenia_theme", NoHistory = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class KopplungsActivity : FormActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate (bundle);
            if (ActionBar != null)
                ActionBar.Hide ();
        }

        public override void OnBackPressed()
        {
            Finish();
        }

        protected override void OnResume()
        {
            base.OnResume();
            ManagementApp.Instance.DataCenter.InitializationComplete += OnInitComplete;
        }

        protected override void OnPause()
        {
            ManagementApp.Instance.DataCenter.InitializationComplete -= OnInitComplete;
            base.OnPause();
        }

        void OnInitComplete()
        {
            Report.UIFlow(this, "init completed");
            ManagementApp.Instance.DataCenter.InitializationComplete -= OnInitComplete;
            ManagementDataStash.Apply();
            // Form.Data must hold a Type; SplashActivity sets it to the main activity type before
            // opening this activity.
            StartActivity((Type)Form.Data);
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
        }

        public static void Open(Context context, AppCore.InputForm.Form form)
        {
            Open(context, form, typeof(KopplungsActivity));
        }
    }
}
