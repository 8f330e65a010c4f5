/*
 * Splash screen base that decides where to go after launch. On resume it waits two seconds unless
 * it was started with the hideSplash extra, and it may first require disclaimer acceptance. It
 * then opens the main activity if the data center is initialized, or it asks for an initialization
 * form. With no form it completes at once; otherwise it opens KopplungsActivity with the main
 * activity type in Data and closes itself. Subclasses supply the main activity type and how to
 * start it.
 */
using System.Threading.Tasks;
using System;
using AppCore.Droid;
using PerpetualEngine;
using Android.Content;
using AppCore;
using AppCore.InputForm;
using ManagementBase.Disclaimer;
using ManagementBase.Disclaimer.Droid;
using Android.OS;

namespace ManagementBase.Droid
{
    public abstract class SplashActivity : AppCore.Droid.SplashActivity
    {
        protected override void OnDestroy()
        {
            Report.UIFlow(this, $"on destroy");
            base.OnDestroy();
        }

        protected override void OnStop()
        {
            Report.UIFlow(this, $"on stop");
            base.OnStop();
        }

        protected override void OnStart()
        {
            Report.UIFlow(this, $"on start");
            base.OnStart();
        }

        protected override void OnPause()
        {
            var powerManager = GetSystemService(PowerService) as PowerManager;
            Report.UIFlow(this, $"on pause; screen on {powerManager.IsScreenOn}");
            base.OnPause();
        }

        protected override async void OnResume()
        {
            base.OnResume();
            Report.UIFlow(this, $"on resume");
            // The wait and the routing run inside a thread-pool task, so StartActivity and
            // everything it calls can run off the UI thread.
            await Task.Run(async () =>
            {
                if (!Intent.HasExtra("hideSplash"))
                    await TimeSpan.FromSeconds(2);
                if (ManagementAppFeature.ShowDisclaimerOnStartUp)
                {
                    if (await DisclaimerAcceptanceCheck())
                        StartActivity();
                }
                else
                    StartActivity();
                    
            });
        }

        /// <summary>
        /// Completes true at once when no acceptance is required and never completes false;
        /// otherwise the caller stays awaiting until UserAccepted fires.
        /// </summary>
        private Task<bool> DisclaimerAcceptanceCheck()
        {
            var completer = new TaskCompletionSource<bool>();
            if (DisclaimerForm.AcceptanceRequired) {
                var disclaimer = new DisclaimerForm();
                disclaimer.Context = this;
                DisclaimerActivity.Open (this, disclaimer);

                // The handler is attached after Open is called; it completes the task first, then
                // closes whichever activity is current if that is a DisclaimerActivity.
                disclaimer.UserAccepted += () => {
                    completer.SetResult (true);
                    (AppCore.SharedApp.CurrentActivity as DisclaimerActivity)?.Finish ();
                };
            } else
                completer.SetResult(true);

            return completer.Task;
        }

        // Accepting the disclaimer closes it and resumes the splash a second time, so one start
        // routes only once.
        bool routed;

        void StartActivity()
        {
            if (routed)
                return;
            routed = true;
            if (ManagementApp.Instance.DataCenter.IsInitCompleted)
                ShowMain();
            else
                InitializeDataCenter();
        }

        void ShowMain()
        {
            Finish();
            StartMainActivity();
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
        }

        async void InitializeDataCenter()
        {
            var form = await ManagementApp.Instance.GetInitializationFormAsync();
            // With no form, routing continues as if initialization had just completed: the stash
            // is applied and the main activity is shown.
            if (form == null)
            {
                OnInitComplete();
                return;
            }
                
            form.Data = GetMainActivityType();
            form.Name = Translate.KopplungMitDesktop;
            KopplungsActivity.Open(this, form);
            Finish();
        }

        void OnInitComplete()
        {
            ManagementApp.Instance.DataCenter.InitializationComplete -= OnInitComplete;
            ManagementDataStash.Apply();
            ShowMain();
        }
    }
}
