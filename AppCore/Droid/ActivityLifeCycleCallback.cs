/*
 * Android's activity lifecycle callbacks maintain the shared SharedApp.CurrentActivity field.
 * Create and resume set it, destroy clears it, and pause, save, start and stop leave it unchanged.
 */
using Android.App;
using Android.OS;

namespace AppCore.Droid
{
	/// <summary>
	/// Keeps SharedApp.CurrentActivity on the activity that was created or resumed last.
	/// </summary>
	public class ActivityLifeCycleCallback : Java.Lang.Object, Application.IActivityLifecycleCallbacks
	{
		public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
		{
			SharedApp.CurrentActivity = activity;
		}

		public void OnActivityResumed(Activity activity)
		{
			SharedApp.CurrentActivity = activity;
		}

		public void OnActivityDestroyed(Activity activity)
		{
			// The field is cleared only while it still points at the destroyed activity. An older
			// activity destroyed after a newer one resumed must not wipe the newer reference.
			if (SharedApp.CurrentActivity == activity)
				SharedApp.CurrentActivity = null;
		}

		public void OnActivityPaused(Activity activity)
		{
		}

		public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
		{
		}

		public void OnActivityStarted(Activity activity)
		{
		}

		public void OnActivityStopped(Activity activity)
		{
		}
	}
}
