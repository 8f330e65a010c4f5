/*
 * Base for a splash screen: subclasses supply the lettering image, the logo image and the main
 * activity type. OnCreate hides the action bar and shows both images, and StartMainActivity opens
 * the main activity when a subclass calls it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AppCore.Droid;

namespace AppCore.Droid {

	public abstract class SplashActivity : ZaldetorActivity {
		protected abstract int GetSchriftzugId();
		protected abstract int GetLogoId();
		protected abstract System.Type GetMainActivityType();

		protected void StartMainActivity() {
			Report.UIFlow(this, "going to main activity");
			StartActivity(GetMainActivityType());
		}

		protected override void OnCreate(Bundle bundle) {
			base.OnCreate(bundle);

			if (this.ActionBar != null) {
				this.ActionBar.Hide();
			}

			SetContentView(Resource.Layout.SplashScreen);
			var schriftzug = FindViewById<ImageView>(Resource.Id.imageViewSchriftzug);
			schriftzug.SetImageResource(GetSchriftzugId());

			var logo = FindViewById<ImageView>(Resource.Id.imageViewLogo);
			logo.SetImageResource(GetLogoId());
		}
	}
}
