/*
 * Base activity for the app's screens. OnCreate initializes Xamarin.Forms once, styles the action
 * bar and records itself as SharedApp.CurrentActivity. A static count of started activities
 * reports moves between foreground and background to MessageBusBase, and SetLogo swaps the action
 * bar logo and indents the home view by 16 dp.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AppCore.InputForm;

namespace AppCore.Droid {
	public class ZaldetorActivity : FragmentActivity {
		static int numberOfActiveActivities = 0;

		protected override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);

			if (!global::Xamarin.Forms.Forms.IsInitialized) {
				global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
			}

			PelreniaTheme.Apply(this);
			SharedApp.CurrentActivity = this;
		}

		protected override void OnStart() {
			base.OnStart();
			// The counter spans all ZaldetorActivity instances; moving from zero to one means the app
			// came to the foreground.
			if (numberOfActiveActivities == 0) {
				MessageBusBase.EnterForeground();
			}
			numberOfActiveActivities++;
		}

		protected override void OnStop() {
			base.OnStop();
			// When one activity opens another, the new one starts before the old one stops, so the
			// count stays above zero and no background event fires during the switch.
			numberOfActiveActivities--;
			if (numberOfActiveActivities == 0) {
				MessageBusBase.EnterBackground();
			}
		}

		protected void SetLogo(int id) {
			ActionBar.SetLogo(id);
			var titleView = FindViewById(Android.Resource.Id.Home);
			var _params = titleView.LayoutParameters as FrameLayout.LayoutParams;
			_params.LeftMargin = PelreniaTheme.DpToPixels(16);
			titleView.LayoutParameters = _params;
		}
	}
}
