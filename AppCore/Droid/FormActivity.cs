/*
 * Shows one Form in a screen of its own. Open stores the form in a static property and starts the
 * activity. OnCreate reads that property, sets the form's logo if it has one, and adds a
 * FormFragment to the content view. Back and the home button both close that same form.
 */
using System;
using Android.Text;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using Android.Content.PM;
using Android.Widget;
using Xamarin.Forms;
using AppCore.InputForm;
using AppCore;
using Android.App;
using Android.OS;
using Android.Views;
using Java.Lang;
using AndroidX.Core.App;

namespace AppCore.Droid {
	[Activity(Label = "", MainLauncher = false, Theme = "@style/Theme.Pelrenia_theme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class FormActivity : ZaldetorActivity {
		public static Form Form { get; set; }

		protected override void OnCreate(Bundle bundle) {
			base.OnCreate(bundle);
			// A non-null bundle means the system is recreating this activity, so it finishes at
			// once instead of building a second fragment.
			if (bundle != null) {
				Finish();
				return;
			}

			// Form must be assigned, normally by Open, before the activity starts; an intent alone
			// leads to this exception.
			if (Form == null) {
				throw new NotSupportedException("can not start FormActivity without form. If you want to start it via intent, please use Form.Load(identifier) to fetch the correct form");
			}
			var res = Form.GetLogoResourceId();
			if (res != null) {
				SetLogo((int)res);
			}
			FormFragment fragment = FormFragment.Create(Form);
			SupportFragmentManager.BeginTransaction().Add(Android.Resource.Id.Content, fragment).Commit();
		}

		public override void OnBackPressed() {
			CurrentForm.Close();
		}

		public static void Open(Android.Content.Context context, Form form, System.Type type = null) {
			if (type == null) {
				type = typeof(FormActivity);
			}

			// Form is static, so only one pending form is held; a second Open before OnCreate runs
			// replaces the first.
			Form = form;
			var intent = new Android.Content.Intent(context, type);
			context.StartActivity(intent);
		}

		private Form CurrentForm => Form;

		/// <summary>
		/// Only the home item closes the form, but every item still goes to the base handler.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item) {
			if (item.ItemId == Android.Resource.Id.Home) {
				CurrentForm.Close();
			}

			return base.OnOptionsItemSelected(item);
		}
	}
}
