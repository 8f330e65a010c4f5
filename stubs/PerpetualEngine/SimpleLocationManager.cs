// Stand-in for PerpetualEngine.Location: a device without a position until a test or the launcher sets one.
using System;
using System.Threading;
using Android.App;

namespace PerpetualEngine.Location
{
	public enum LocationAccuracy
	{
		HIGH
	}

	public class Location
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	public class SimpleLocationManager
	{
		public enum ShowUseLocationDialog
		{
			EveryOnAppStartAndWhenCurrentPageIsTop
		}

		public static bool ShowNeverButtonOnUseLocationDialog { get; set; }
		public static ShowUseLocationDialog HowOftenShowUseLocationDialog { get; set; }
		static Location deviceLocation;
		static event Action DeviceLocationChanged = delegate { };

		public static void SetContext(Activity activity)
		{
		}

		/// <summary>Sets the device position; managers whose updates are started raise LocationUpdated, and the maps'
		/// my-location layers (where enabled) move to it.</summary>
		public static void SetLocation(double latitude, double longitude) => SetDeviceLocation(new Location { Latitude = latitude, Longitude = longitude });

		static void SetDeviceLocation(Location location)
		{
			deviceLocation = location;
			DeviceLocationChanged();
			foreach (var map in Android.StandIn.Emulator.GoogleMaps)
				Android.StandIn.Emulator.MoveMyLocation(map, location.Latitude, location.Longitude);
		}

		public event Action LocationUpdated = delegate { };
		SynchronizationContext context;
		bool started;

		public SimpleLocationManager()
		{
			DeviceLocationChanged += OnDeviceLocationChanged;
		}

		public Location LastLocation {
			get => deviceLocation;
			set => SetDeviceLocation(value);
		}

		void OnDeviceLocationChanged()
		{
			if (!started)
				return;
			if (context != null)
				context.Post(_ => LocationUpdated(), null);
			else
				LocationUpdated();
		}

		/// <summary>
		/// Accuracy, displacement and intervals are ignored in this stub, unlike the library, which
		/// requests updates with them; here updates come only from SetLocation or LastLocation.
		/// </summary>
		public void StartLocationUpdates(LocationAccuracy accuracy, int smallestDisplacementMeters, TimeSpan interval, TimeSpan fastestInterval)
		{
			context = SynchronizationContext.Current;
			started = true;
		}

		public void StopLocationUpdates()
		{
			started = false;
		}

		public void HandleResolutionResultForLocationSettings(int requestCode, Result resultCode)
		{
		}
	}
}
