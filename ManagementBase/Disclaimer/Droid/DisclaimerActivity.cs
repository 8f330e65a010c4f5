/*
 * Android activity for the disclaimer. It reuses LegalActivity but turns off the action bar's home
 * and up buttons. Open launches a DisclaimerForm in this activity type.
 */
using Android.App;
using Android.OS;
using Android.Views;
using ManagementBase.Disclaimer;
using AppCore;
using Android.Content.PM;
using AppCore.Droid;
using Android.Content;
using ManagementBase.Droid;

namespace ManagementBase.Disclaimer.Droid
{
	[Activity (Theme = "@style/Theme.Pelrenia_theme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class DisclaimerActivity : LegalActivity
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			// ActionBar can be null, depending on the theme.
			if (ActionBar != null) 
			{
				ActionBar.SetDisplayHomeAsUpEnabled (false);
				ActionBar.SetHomeButtonEnabled (false);
			}
		}

		public static void Open(Context context, DisclaimerForm form) {
			FormActivity.Open(context, form, typeof(DisclaimerActivity));
		}
	}

}
