/*
 * Abstract application class. The constructor creates the activity lifecycle callback; OnCreate
 * registers it, then fills SharedApp and PelreniaTheme with the screen, version, app name,
 * platform and context, and finally sets up notifications. Subclasses supply HockeyAppId.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using PerpetualEngine.Storage;
using AppCore.Droid;
using AppCore.InputForm;

namespace AppCore.Droid {
	public abstract class ZaldetorApp : Application {
		Application.IActivityLifecycleCallbacks activityLifeCycleCallback;

		public abstract string HockeyAppId { get; }

		protected ZaldetorApp(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) {
			activityLifeCycleCallback = new ActivityLifeCycleCallback();
		}

		public override void OnCreate() {
			base.OnCreate();

			this.RegisterActivityLifecycleCallbacks(activityLifeCycleCallback);

			SimpleStorage.SetContext(this);

			SharedApp.Screen = new AndroidScreen();
			SharedApp.Version = PackageManager.GetPackageInfo(PackageName, PackageInfoFlags.MetaData).VersionName;
			SharedApp.AppName = PackageManager.GetApplicationLabel(PackageManager.GetApplicationInfo(PackageName, 0));
			SharedApp.Platform = TargetPlatform.Android;
			PelreniaTheme.Context = this;
			SharedApp.Context = this;

			// Notification.Init reads SharedApp.Context, so it has to run after that assignment.
			Notification.Init();
		}

		public override void OnTerminate() {
			base.OnTerminate();

			this.UnregisterActivityLifecycleCallbacks(activityLifeCycleCallback);
		}
	}
}
