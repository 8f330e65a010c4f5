/*
 * Android application base that creates the shared app and its data center at startup and wires
 * global message bus events. A reset of the Kopplung is followed by a restart, and a restart
 * relaunches the splash screen. UpdateService is started or stopped as download operations change
 * state. Subclasses supply the shared app and the splash activity type, and the static Instance
 * gives activities the data center and the initialization form.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Runtime;
using AppCore;
using AppCore.Droid;
using AppCore.InputForm;
using Android.Content;
using Debugger = Android.OS.Debug;

namespace ManagementBase.Droid
{
    public abstract class ManagementApp : ZaldetorApp
    {
        public static ManagementApp Instance;
        SharedManagementApp sharedApp;

        public DataCenter DataCenter => sharedApp.DataCenter;

        /// <summary>
        /// Instance is set in the constructor, which runs before OnCreate, so it exists as soon as
        /// the runtime creates the application object.
        /// </summary>
        protected ManagementApp(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Instance = this; }

        public override void OnCreate()
        {
            base.OnCreate();

            PelreniaTheme.Context = this;
            PasswordStoreBase.Context = this;

            sharedApp = CreateSharedApp();
            sharedApp.CreateDataCenter(new DataPersistenceDroid(this));
            
            ProtectCurrentContentTransfer();

            MessageBus.OnResetKopplung += async () =>
            {
                await sharedApp.ResetKopplung();
                MessageBus.RestartApp();
            };

            MessageBus.OnRestartApp += RestartApp;
            // Initialization starts without being awaited; with no management data, a restart is
            // requested, and it only acts when a current activity exists.
            sharedApp.InitializeDataCenterAsync();
            if (DataRetriever.ManagementData == null)
                MessageBus.RestartApp();
        }

        protected abstract SharedManagementApp CreateSharedApp();
        protected abstract Type GetSplashType();

        void ProtectCurrentContentTransfer()
        {
            MessageBus.OnOperationStateChanged += operation =>
            {
                    var downloadOperation = operation as DownloadOperation;
                    if (downloadOperation == null)
                        return;

                    // Any download state other than GoingToStart, such as Finished or Error, stops
                    // the service, so the service runs from a download's start until its end.
                    if (downloadOperation.State != OperationState.GoingToStart)
                        StopService(new Intent(this, typeof(UpdateService)));
                    else
                        StartService(new Intent(this, typeof(UpdateService)));
            };
        }

        public async Task<Form> GetInitializationFormAsync()
        {
            return  await sharedApp.GetInitializationFormAsync();
        }

        protected void StartSplash()
        {
            var intentSplash = new Intent(this, GetSplashType());
            intentSplash.PutExtra("hideSplash", true);
            SharedApp.CurrentActivity.StartActivity(intentSplash);
        }

        void RestartApp()
        {
            if (SharedApp.CurrentActivity == null)
                return;

            SharedApp.CurrentActivity.Finish();
            StartSplash();
            SharedApp.CurrentActivity.OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
        }
    }
}
