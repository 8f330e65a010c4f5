/*
 * Hosts the main screen with a side drawer. OnCreate loads the layout, registers itself with the
 * shared AndroidScreen, and wires a drawer toggle whose events switch the action bar title between
 * the app name and the current form's name. On large screens the drawer is locked open beside the
 * content, and the home button shows or hides it by changing its lock mode and the content
 * padding. Lifecycle callbacks pause and resume the shared screen, and back and home move through
 * its history. Location starts once fine location permission is granted, in the permission
 * callback or on a later resume.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Gms.Maps;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using AppCore.Droid;
using AppCore.InputForm;

namespace AppCore.Droid {
	public class MainActivity : ZaldetorActivity {
		public bool DrawerIndicatorEnabled {
			set { DrawerToggle.DrawerIndicatorEnabled = value; }
		}

		/// <summary>
		/// isDrawerOpen tracks the tablet drawer's locked state as toggled by home; menuWidth is
		/// the drawer width in pixels, used as left padding of the content while the drawer shows.
		/// </summary>
		bool isDrawerOpen;
		int menuWidth;

		/// <summary>
		/// Returns the screen diagonal in inches: pixels divided by dpi give width and height in
		/// inches, joined by Pythagoras. For example 1080 by 1920 px at 400 dpi gives 2.7 and 4.8,
		/// about 5.5 inches.
		/// </summary>
		protected float GetDisplaySize() {
			var metrics = new DisplayMetrics();
			WindowManager.DefaultDisplay.GetMetrics(metrics);

			var height = metrics.HeightPixels / metrics.Ydpi;
			var width = metrics.WidthPixels / metrics.Xdpi;

			return (float)Math.Sqrt(width * width + height * height);
		}

		AndroidX.AppCompat.App.ActionBarDrawerToggle DrawerToggle;

		public const int RequestFineLocationId = 1;

		/// <summary>
		/// Static, and set when the permission callback reports a refusal; OnResume then checks the
		/// permission again and starts location if it was granted in the meantime.
		/// </summary>
		static bool mustCheckLocationPermission;

		protected override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.MainLayout);
			(SharedApp.Screen as AndroidScreen).MainActivity = this;
			Report.UIFlow(this, "set MainActivity for AndroidScreen");

			TabletDrawerLayout drawerLayout = FindViewById<TabletDrawerLayout>(Resource.Id.drawer_layout);

			DrawerToggle = new AndroidX.AppCompat.App.ActionBarDrawerToggle(this, drawerLayout, 0, 0);
			drawerLayout.AddDrawerListener(DrawerToggle);

			drawerLayout.DrawerOpened += (a, b) => {
				this.SetActionBarTitleWithPelreniaFont(SharedApp.AppName);
				DrawerToggle.DrawerIndicatorEnabled = true;
			};

			drawerLayout.DrawerClosed += (a, b) => {
				this.SetActionBarTitleWithPelreniaFont(SharedApp.Screen.Form.Name);
				// With more than one form in history the toggle shows the up arrow rather than the
				// drawer icon, so home goes back.
				if (SharedApp.Screen.History.Count > 1) {
					DrawerToggle.DrawerIndicatorEnabled = false;
				}
			};

			// ScreenLayout packs several bit fields; masking with SizeMask keeps only the size
			// class, so large and extra-large screens count as tablets.
			var screenLayout = SharedApp.Context.Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask;
			SharedApp.IsTablet = screenLayout >= ScreenLayout.SizeLarge;

			if (SharedApp.IsTablet) {
				// On tablets the drawer stays visible next to the content: a transparent scrim
				// keeps the content from being dimmed, and 240 dp of left padding keeps it out
				// from under the menu.
				drawerLayout.SetDrawerLockMode(DrawerLayout.LockModeLockedOpen);
				drawerLayout.DrawerOpenFixed = true;
				isDrawerOpen = true;
				drawerLayout.SetScrimColor((int)Android.Graphics.Color.Transparent);
				menuWidth = PelreniaTheme.DpToPixels(240);

				FrameLayout content = FindViewById<FrameLayout>(Resource.Id.content_frame);
				content.SetPadding(menuWidth, 0, 0, 0);
				ActionBar.SetDisplayHomeAsUpEnabled(true);


				FindViewById<View>(Resource.Id.vertical_line).Visibility = ViewStates.Visible;
			}
		}

		protected override void OnResume() {
			Report.UIFlow(this, nameof(OnResume));

			base.OnResume();
			// The shared screen is resumed only when a form exists and is not already shown.
			if (SharedApp.Screen.Form != null && !SharedApp.Screen.Form.IsShown) {
				SharedApp.Screen.Resume();
			}
			if (mustCheckLocationPermission && LocationManager.CheckSelfPermissionForLocation()) {
				mustCheckLocationPermission = false;
				LocationManager.UseLocationManager(this);
				LocationManager.Start();
			}
		}

		protected override void OnPause() {
			Report.UIFlow(this, nameof(OnPause));

			if (SharedApp.Screen.Form != null) {
				SharedApp.Screen.Pause();
			}
			base.OnPause();
		}

		protected override void OnStop() {
			Report.UIFlow(this, nameof(OnStop));
			base.OnStop();
		}
		protected override void OnSaveInstanceState(Bundle outState) {
			Report.UIFlow(this, nameof(OnSaveInstanceState));
			base.OnSaveInstanceState(outState);
		}

		/// <summary>
		/// SyncState runs after restored state is applied, so the toggle icon matches the drawer's
		/// actual state.
		/// </summary>
		protected override void OnPostCreate(Bundle savedInstanceState) {
			base.OnPostCreate(savedInstanceState);
			DrawerToggle.SyncState();
		}

		protected override void OnDestroy() {
			(SharedApp.Screen as AndroidScreen).OnActivityDestroy();
			base.OnDestroy();
		}

		private void SetActionBarTitleWithPelreniaFont(string title) {
			var s = new SpannableString(title);
			// The span covers the whole title, so the action bar draws it in
			// PelreniaTheme.NormalTypeface.
			s.SetSpan(new TypefaceSpan(), 0, title.Count(), SpanTypes.ExclusiveExclusive);
			ActionBar.TitleFormatted = s;
		}

		public override bool OnOptionsItemSelected(IMenuItem item) {
			// On phones the drawer toggle handles home first, opening or closing the drawer;
			// tablets skip it because their drawer is locked.
			if (!SharedApp.IsTablet && DrawerToggle.OnOptionsItemSelected(item)) {
				return true;
			}

			if (item.ItemId == Android.Resource.Id.Home) {
				// Home with more than one form goes back through the form; with a single form on a
				// tablet it hides or shows the locked drawer and shifts the content padding to
				// match.
				if (SharedApp.Screen.History.Count > 1) {
					SharedApp.Screen.Form.OnBackPressed();
				} else if (SharedApp.IsTablet) {
					TabletDrawerLayout drawerLayout = FindViewById<TabletDrawerLayout>(Resource.Id.drawer_layout);
					FrameLayout contentFrame = FindViewById<FrameLayout>(Resource.Id.content_frame);

					if (isDrawerOpen) {
						drawerLayout.SetDrawerLockMode(DrawerLayout.LockModeLockedClosed);
						isDrawerOpen = false;
						contentFrame.SetPadding(0, 0, 0, 0);
					} else {
						drawerLayout.SetDrawerLockMode(DrawerLayout.LockModeLockedOpen);
						isDrawerOpen = true;
						contentFrame.SetPadding(menuWidth, 0, 0, 0);
					}
				}
			}

			return base.OnOptionsItemSelected(item);
		}

		public override void OnBackPressed() {
			var drawer = FindViewById<AndroidX.DrawerLayout.Widget.DrawerLayout>(Resource.Id.drawer_layout);
			// Back first closes an open phone drawer, then leaves the app at the root form, and
			// otherwise closes the current form.
			if (drawer != null && !SharedApp.IsTablet && drawer.IsDrawerOpen((int)GravityFlags.Left)) {
				drawer.CloseDrawers();
			} else if (SharedApp.Screen.History.Count == 1) {
				this.Finish();
			} else {
				SharedApp.Screen.Form.Close();
			}
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults) {
			if (requestCode == RequestFineLocationId) {
				// An empty grantResults array counts as a refusal, so the next resume checks the
				// permission again.
				if (grantResults.Length > 0 && grantResults[0] == global::Android.Content.PM.Permission.Granted) {
					LocationManager.UseLocationManager(this);
					LocationManager.Start();
				} else {
					mustCheckLocationPermission = true;
				}
			}
		}
	}
}
