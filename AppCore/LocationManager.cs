/*
 * Static wrapper around SimpleLocationManager that asks for location permission, creates the
 * manager once permission is granted, and re-raises its updates as OnPositionChanged.
 * UseLocationManager must run first, because it stores the activity that Init and the permission
 * and GPS checks use. A Start before the manager exists only sets a flag, and Init then
 * subscribes. Stop clears the flag and unsubscribes. IsLocationEnabled combines the GPS provider
 * state with permission and raises IsLocationEnabledChanged when the result changes.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using AppCore;
using AppCore.Geo;
using PerpetualEngine.Location;

namespace AppCore
{
	public class LocationManager
	{
		public delegate void LocationChangedDelegate(Coordinate coordinate);

		/// <summary>
		/// triggerd when the position is changed
		/// </summary>
		public static event LocationChangedDelegate OnPositionChanged = _ => { };

		/// <summary>
		/// event is triggerd when it is en/disabled
		/// </summary>
		public static event Action<bool> IsLocationEnabledChanged = _ => { };

		/// <summary>
		/// Set by a Start that comes before the manager exists, so Init subscribes OnNewPosition
		/// later.
		/// </summary>
		static bool IsLocationManagerStartedBeforeInit = false;
		private static SimpleLocationManager locationManager;
		/// <summary>
		/// Set only after the rationale dialog was shown; from then on, UseLocationManager requests
		/// no permission. Without a rationale the request repeats on each call.
		/// </summary>
		public static bool PermissionDialogHasBeenShown = false;

		private static readonly string locationPermission = Manifest.Permission.AccessFineLocation;
		private static readonly string[] Permissions =
		{
			Manifest.Permission.AccessCoarseLocation,
			Manifest.Permission.AccessFineLocation
		};

		/// <summary>
		/// Starts the location manager.
		/// </summary>
		public static void Start()
		{
			Report.UIFlow(nameof(LocationManager), "LocationManager started");
			
			if (locationManager == null)
			{
				IsLocationManagerStartedBeforeInit = true;
				return;
			}

			// Removed first, so the handler is never added twice; Init restarts the updates that a
			// Stop ended.
			locationManager.LocationUpdated -= OnNewPosition;
			locationManager.LocationUpdated += OnNewPosition;
			Init(activity);
		}

		private static void OnNewPosition()
		{
			// Handlers get a new Coordinate built from the manager's last location.
			OnPositionChanged(LastPosition);
		}

		/// <summary>
		/// Gets the last position.
		/// </summary>
		/// <returns>The last position.</returns>
		public static Coordinate LastPosition
		{
			get
			{
				if (locationManager == null || locationManager.LastLocation == null)
				{
					return null;
				}

				return new Coordinate(locationManager.LastLocation.Latitude, locationManager.LastLocation.Longitude);
			}
		}

		public static PerpetualEngine.Location.Location LastLocation
		{
			get
			{
				if (locationManager == null)
				{
					return null;
				}

				return locationManager.LastLocation;
			}
		}

		/// <summary>
		/// Stops the location manager so that it no longer listens for location updates.
		/// </summary>
		public static void Stop()
		{
			IsLocationManagerStartedBeforeInit = false;
			if (locationManager == null)
			{
				return;
			}

			locationManager.LocationUpdated -= OnNewPosition;
			locationManager.StopLocationUpdates();
			Report.UIFlow(nameof(LocationManager), "LocationManager stopped");
		}

		/// <summary>
		/// async void, so callers cannot await it; without permission it only asks for it and does
		/// not call Init.
		/// </summary>
		public static async void UseLocationManager(Activity context)
		{
			activity = context;
			if (CheckSelfPermissionForLocation())
			{
				Init(context);
			}
			else
			{
				if (!PermissionDialogHasBeenShown)
				{
					// Android returns true here after an earlier denial; the dialog must be
					// confirmed before the request is made again.
					if (context.ShouldShowRequestPermissionRationale(locationPermission))
					{
						PermissionDialogHasBeenShown = true;
						await SharedApp.Screen.ShowAlertMessage(
							Translate.ZugriffAufStandortTitle,
							Translate.StandortRationale).Confirmed();
					}

					context.RequestPermissions(Permissions, Droid.MainActivity.RequestFineLocationId);
				}
			}
		}

		static void Init(Activity context)
		{
			if (locationManager == null)
			{
				// The context and dialog settings are applied only when the single manager is
				// first created.
				SimpleLocationManager.SetContext(context);
				SimpleLocationManager.ShowNeverButtonOnUseLocationDialog = true;
				SimpleLocationManager.HowOftenShowUseLocationDialog =
					SimpleLocationManager.ShowUseLocationDialog.EveryOnAppStartAndWhenCurrentPageIsTop;
				locationManager = new SimpleLocationManager();
			}

			// Runs on every Init, including restarts from Start after a Stop, using two 30-second
			// intervals.
			locationManager.StartLocationUpdates(LocationAccuracy.HIGH, 1,
				TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(30));

			if (IsLocationManagerStartedBeforeInit)
			{
				// Subscribes only if Start came first; otherwise Start does its own subscription.
				locationManager.LocationUpdated += OnNewPosition;
				IsLocationManagerStartedBeforeInit = false;
			}
		}

		public static void HandleResolutionResultForLocationSettings(int requestCode, Result resultCode)
		{
			// Ignored when the manager has not been created yet.
			locationManager?.HandleResolutionResultForLocationSettings(requestCode, resultCode);
		}

		public static bool OldIsLocationEnabled = false;

		/// <summary>
		/// the app needs the acces on location to get the devices position, returns true if the acces is given 
		/// </summary>
		public static bool IsLocationEnabled()
		{
			var isEnabled = IsLocationServiceEnabled() && CheckSelfPermissionForLocation();
			// The event fires only on a change; because the initial value is false, a first result
			// of false raises nothing.
			if (OldIsLocationEnabled != isEnabled)
			{
				IsLocationEnabledChanged(isEnabled);
			}
			OldIsLocationEnabled = isEnabled;
			return isEnabled;
		}

		private static bool IsLocationServiceEnabled()
		{
			try
			{
				// Any exception, such as no stored activity yet, counts as disabled.
				var LocationManager = activity.GetSystemService(Context.LocationService) as Android.Locations.LocationManager;
				return LocationManager.IsProviderEnabled(Android.Locations.LocationManager.GpsProvider);
			}
			catch (Exception e)
			{
				Console.WriteLine(e.StackTrace);
				return false;
			}
		}

		public static bool CheckSelfPermissionForLocation()
		{
			// Below Android 6.0, permissions are granted at install time, so the check passes.
			if (Build.VERSION.SdkInt < BuildVersionCodes.M)
			{
				return true;
			}

			// Only fine location is checked, although both coarse and fine are requested.
			if (activity.CheckSelfPermission(locationPermission) == Permission.Granted)
			{
				return true;
			}

			return false;
		}

		private static Activity activity;
	}
}
