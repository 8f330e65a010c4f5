/*
 * Keeps the main activity's screen on while at least one registered object remains. Registrations
 * form a set, so registering one object twice counts once, and a single DisableFor removes it.
 * EnableFor sets the window flag on every call, while the flag is cleared only when the set
 * becomes empty. Both paths wait for the main activity, then change the flag on the UI thread.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using AppCore;
using AppCore.Droid;
using AppCore.InputForm;
using System.Threading.Tasks;

namespace AppCore
{
	public class KeepScreenOnManager
	{
		HashSet<object> registeredObjects = new HashSet<object>();

		public async Task EnableFor(object obj)
		{
			registeredObjects.Add(obj);

			await EnableKeepScreenOn();
		}

		public async Task DisableFor(object obj)
		{
			registeredObjects.Remove(obj);
			if (!registeredObjects.Any())
			{
				await DisableKeepScreenOn();
			}
		}

		async Task EnableKeepScreenOn()
		{
			AndroidScreen androidScreen = SharedApp.Screen as AndroidScreen;
			// Waits until the main activity exists; window flags are then changed on the UI
			// thread.
			await androidScreen.IsMainActivityNotNullAsync();
			MainActivity mainActivity = androidScreen.MainActivity;
			await UIThread.Run(() =>
			{
				mainActivity.Window.SetFlags(
							 WindowManagerFlags.KeepScreenOn,
							 WindowManagerFlags.KeepScreenOn);
			});
		}

		async Task DisableKeepScreenOn()
		{
			AndroidScreen androidScreen = SharedApp.Screen as AndroidScreen;
			await androidScreen.IsMainActivityNotNullAsync();
			MainActivity mainActivity = androidScreen.MainActivity;

			await UIThread.Run(() => {
				mainActivity.Window.ClearFlags(WindowManagerFlags.KeepScreenOn);
			});
		}
	}
}
