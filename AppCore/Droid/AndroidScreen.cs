using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using AndroidX.DrawerLayout.Widget;
using AppCore.InputForm;

namespace AppCore.Droid
{
	/// <summary>
	/// Shows the top form of the active history in MainLayout's content frame and the menu form
	/// in the menu frame, with the form's name as title. Until MainActivity exists, only the
	/// histories change.
	/// </summary>
	public class AndroidScreen : Screen
	{
		MainActivity mainActivity;
		TaskCompletionSource<bool> mainActivityReady = new TaskCompletionSource<bool>();
		Form shownForm;
		bool menuShown;

		/// <summary>
		/// A new MainActivity hides the current form, so the activity's resume shows it again.
		/// </summary>
		public MainActivity MainActivity
		{
			get { return mainActivity; }
			set
			{
				mainActivity = value;
				shownForm = null;
				menuShown = false;
				if (value == null)
					return;
				Pause();
				mainActivityReady.TrySetResult(true);
			}
		}

		public Task IsMainActivityNotNullAsync()
		{
			return mainActivityReady.Task;
		}

		public void OnActivityDestroy()
		{
			MainActivity = null;
			mainActivityReady = new TaskCompletionSource<bool>();
			Histories.SelectMany(h => h).OfType<MapForm>().ToList().ForEach(m => m.OnActivityDestroyed());
		}

		public override void Resume()
		{
			base.Resume();
			if (mainActivity == null || Form == shownForm)
				return;
			if (!menuShown)
			{
				var menuFragment = FormFragment.Create(Menu);
				// The options menu belongs to the content form.
				menuFragment.HasOptionsMenu = false;
				mainActivity.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.menu_frame, menuFragment).Commit();
				menuShown = true;
			}
			shownForm = Form;
			mainActivity.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, FormFragment.Create(Form)).Commit();
			mainActivity.ActionBar.Title = Form.Name;
			mainActivity.DrawerIndicatorEnabled = History.Count <= 1;
			if (!SharedApp.IsTablet)
				mainActivity.FindViewById<DrawerLayout>(Resource.Id.drawer_layout).CloseDrawers();
		}

		public override void Clear()
		{
			base.Clear();
			shownForm = null;
		}

		/// <summary>
		/// The dialog is built on the UI thread; its buttons complete Confirmed.
		/// </summary>
		public override IDialog ShowAlertMessage(string title, string message, string positiveButton, string negativeButton)
		{
			if (Looper.MainLooper.Thread == Java.Lang.Thread.CurrentThread())
				return new NativeDialog(title, message, positiveButton, negativeButton);
			IDialog dialog = null;
			UIThread.Run(() => dialog = new NativeDialog(title, message, positiveButton, negativeButton)).Wait();
			return dialog;
		}
	}
}
