// Stand-in for Google Play services (Xamarin.GooglePlayServices.Maps/Basement): a map that records camera, map type,
// markers and polygons and raises its events; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace Android.Gms.Common {
	public class ConnectionResult : Java.Lang.Object {
		public const int Success = 0;
	}

	public class GooglePlayServicesUtil : Java.Lang.Object {
		/// <summary>
		/// Always reports success in this stub, whatever the device, whereas Google Play services
		/// returns a status code such as service missing or update required.
		/// </summary>
		public static int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
	}
}

namespace Android.Gms.Maps {
	public interface IOnMapReadyCallback {
		void OnMapReady(GoogleMap googleMap);
	}

	public class GoogleMapOptions : Java.Lang.Object {
		internal int MapType = GoogleMap.MapTypeNormal;
		internal bool RotateGestures = true;
		public GoogleMapOptions InvokeMapType(int mapType) { MapType = mapType; return this; }
		/// <summary>
		/// The flag is ignored here, as is the zoom-controls flag below, while Google Maps applies
		/// both to the map's UI settings.
		/// </summary>
		public GoogleMapOptions InvokeCompassEnabled(bool enabled) => this;
		public GoogleMapOptions InvokeZoomControlsEnabled(bool enabled) => this;
		public GoogleMapOptions InvokeRotateGesturesEnabled(bool enabled) { RotateGestures = enabled; return this; }
	}

	/// Its view is an empty FrameLayout; GetMapAsync posts OnMapReady with the fragment's one GoogleMap.
	public class SupportMapFragment : AndroidX.Fragment.App.Fragment {
		GoogleMapOptions options = new GoogleMapOptions();
		GoogleMap map;
		public static SupportMapFragment NewInstance(GoogleMapOptions options) => new SupportMapFragment { options = options };
		/// <summary>
		/// Returns an empty layout in this stub, where Google Maps puts a map view inside the
		/// fragment.
		/// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new FrameLayout(inflater.Context);

		public void GetMapAsync(IOnMapReadyCallback callback) => Emulator.Post(() => {
			if (map == null) {
				map = new GoogleMap(options);
				lock (Emulator.Maps)
					Emulator.Maps.Add(map);
			}
			callback.OnMapReady(map);
		});
	}

	public class CameraUpdate : Java.Lang.Object {
		internal readonly Func<CameraPosition, CameraPosition> Apply;
		internal CameraUpdate(Func<CameraPosition, CameraPosition> apply) { Apply = apply; }
	}

	public static class CameraUpdateFactory {
		public static CameraUpdate NewLatLng(LatLng latLng) => new CameraUpdate(c => new CameraPosition(latLng, c.Zoom));
		public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(c => new CameraPosition(latLng, zoom));

		/// <summary>
		/// Padding is ignored and the view is taken as a fixed 360 x 560 dp, where Google Maps uses
		/// the real view size less the padding; e.g. bounds 10 degrees wide give log2(360 / 256 *
		/// 360 / 10) ≈ 5.66 from the width.
		/// </summary>
		public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(c => {
			var lonSpan = Math.Max(bounds.Northeast.Longitude - bounds.Southwest.Longitude, 1e-9);
			var latSpan = Math.Max(bounds.Northeast.Latitude - bounds.Southwest.Latitude, 1e-9);
			var zoom = Math.Min(Math.Log2(GoogleMap.WidthDp / 256.0 * 360 / lonSpan), Math.Log2(GoogleMap.HeightDp / 256.0 * 180 / latSpan));
			return new CameraPosition(bounds.Center, (float)Math.Clamp(zoom, 2, 21));
		});
	}

	public class UiSettings : Java.Lang.Object {
		public bool RotateGesturesEnabled { get; set; } = true;
		public bool MyLocationButtonEnabled { get; set; } = true;
		public bool ZoomControlsEnabled { get; set; }
		public bool CompassEnabled { get; set; } = true;
	}

	public class Projection : Java.Lang.Object {
		internal Projection(VisibleRegion region) { VisibleRegion = region; }
		public VisibleRegion VisibleRegion { get; }
	}

	/// Records what the app sets; Emulator.MoveMyLocation raises its location event.
	public class GoogleMap : Java.Lang.Object {
		public const int MapTypeNormal = 1;
		public const int MapTypeSatellite = 2;
		internal const double WidthDp = 360, HeightDp = 560;

		internal GoogleMap(GoogleMapOptions options) {
			MapType = options.MapType;
			UiSettings.RotateGesturesEnabled = options.RotateGestures;
		}

		public UiSettings UiSettings { get; } = new UiSettings();
		public int MapType { get; set; }
		public bool MyLocationEnabled { get; set; }
		public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2);
		public List<Marker> Markers { get; } = new List<Marker>();
		public List<Polygon> Polygons { get; } = new List<Polygon>();
		internal IOnMarkerClickListener MarkerClickListener;

		public event EventHandler<MapClickEventArgs> MapClick;
		public event EventHandler<CameraChangeEventArgs> CameraChange;
		public event EventHandler<MyLocationChangeEventArgs> MyLocationChange;

		/// <summary>
		/// A linear estimate from the zoom and the fixed view size, not the Mercator projection
		/// Google Maps uses.
		/// </summary>
		public Projection Projection {
			get {
				var lonSpan = 360 / Math.Pow(2, CameraPosition.Zoom) * WidthDp / 256;
				var latSpan = 180 / Math.Pow(2, CameraPosition.Zoom) * HeightDp / 256;
				var t = CameraPosition.Target;
				return new Projection(new VisibleRegion(new LatLngBounds(new LatLng(t.Latitude - latSpan / 2, t.Longitude - lonSpan / 2), new LatLng(t.Latitude + latSpan / 2, t.Longitude + lonSpan / 2))));
			}
		}

		public void MoveCamera(CameraUpdate update) {
			CameraPosition = update.Apply(CameraPosition);
			var position = CameraPosition;
			Emulator.Post(() => CameraChange?.Invoke(this, new CameraChangeEventArgs(position)));
		}

		/// <summary>
		/// Moves at once and raises the same change as MoveCamera, where Google Maps animates over
		/// time.
		/// </summary>
		public void AnimateCamera(CameraUpdate update) => MoveCamera(update);

		public Marker AddMarker(MarkerOptions options) {
			var marker = new Marker(this, options);
			Markers.Add(marker);
			return marker;
		}

		public Polygon AddPolygon(PolygonOptions options) {
			var polygon = new Polygon(this, options);
			Polygons.Add(polygon);
			return polygon;
		}

		public void SetOnMarkerClickListener(IOnMarkerClickListener listener) => MarkerClickListener = listener;

		internal void MoveMyLocation(Android.Locations.Location location) {
			if (MyLocationEnabled)
				MyLocationChange?.Invoke(this, new MyLocationChangeEventArgs(location));
		}

		public interface IOnMarkerClickListener {
			bool OnMarkerClick(Marker marker);
		}

		public class MapClickEventArgs : EventArgs {
			public MapClickEventArgs(LatLng point) { Point = point; }
			public LatLng Point { get; }
		}

		public class CameraChangeEventArgs : EventArgs {
			public CameraChangeEventArgs(CameraPosition position) { Position = position; }
			public CameraPosition Position { get; }
		}

		public class MyLocationChangeEventArgs : EventArgs {
			public MyLocationChangeEventArgs(Android.Locations.Location location) { Location = location; }
			public Android.Locations.Location Location { get; }
		}
	}
}

namespace Android.Gms.Maps.Model {
	public class LatLng : Java.Lang.Object {
		public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
		public double Latitude { get; }
		public double Longitude { get; }
		public override string ToString() => "lat/lng: (" + Latitude + "," + Longitude + ")";
	}

	public class LatLngBounds : Java.Lang.Object {
		public LatLngBounds(LatLng southwest, LatLng northeast) { Southwest = southwest; Northeast = northeast; }
		public LatLng Southwest { get; }
		public LatLng Northeast { get; }
		public LatLng Center => new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2);
	}

	public class VisibleRegion : Java.Lang.Object {
		public VisibleRegion(LatLngBounds bounds) { LatLngBounds = bounds; }
		public LatLngBounds LatLngBounds { get; }
	}

	public class CameraPosition : Java.Lang.Object {
		public CameraPosition(LatLng target, float zoom) { Target = target; Zoom = zoom; }
		public LatLng Target { get; }
		public float Zoom { get; }
	}

	public class BitmapDescriptor : Java.Lang.Object {
		internal BitmapDescriptor(int resourceId, Android.Graphics.Bitmap bitmap) { ResourceId = resourceId; Bitmap = bitmap; }
		public int ResourceId { get; }
		public Android.Graphics.Bitmap Bitmap { get; }
	}

	public static class BitmapDescriptorFactory {
		public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor(resourceId, null);
		public static BitmapDescriptor FromBitmap(Android.Graphics.Bitmap image) => new BitmapDescriptor(0, image);
	}

	public class MarkerOptions : Java.Lang.Object {
		internal LatLng Position;
		internal string Title;
		internal BitmapDescriptor Icon;
		internal float AnchorU = 0.5f, AnchorV = 1f;
		public MarkerOptions SetPosition(LatLng latlng) { Position = latlng; return this; }
		public MarkerOptions SetTitle(string title) { Title = title; return this; }
		public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
		public MarkerOptions Anchor(float u, float v) { AnchorU = u; AnchorV = v; return this; }
	}

	public class Marker : Java.Lang.Object {
		internal readonly Android.Gms.Maps.GoogleMap Map;
		internal Marker(Android.Gms.Maps.GoogleMap map, MarkerOptions o) {
			Map = map; Position = o.Position; Title = o.Title; Icon = o.Icon; AnchorU = o.AnchorU; AnchorV = o.AnchorV;
		}
		public LatLng Position { get; set; }
		public string Title { get; set; }
		public BitmapDescriptor Icon { get; }
		public float AnchorU { get; }
		public float AnchorV { get; }
		public void Remove() => Map.Markers.Remove(this);
	}

	public class PolygonOptions : Java.Lang.Object {
		internal readonly List<LatLng> Points = new List<LatLng>();
		internal readonly List<List<LatLng>> Holes = new List<List<LatLng>>();
		internal bool IsVisible = true;
		internal float StrokeWidth = 10;
		internal int StrokeColor = Android.Graphics.Color.Black, FillColor;
		public PolygonOptions Visible(bool visible) { IsVisible = visible; return this; }
		public PolygonOptions InvokeStrokeWidth(float width) { StrokeWidth = width; return this; }
		public PolygonOptions InvokeStrokeColor(int color) { StrokeColor = color; return this; }
		public PolygonOptions InvokeFillColor(int color) { FillColor = color; return this; }
		public PolygonOptions Add(LatLng point) { Points.Add(point); return this; }
		public PolygonOptions AddHole(Java.Util.ArrayList points) { Holes.Add(points.Items.Cast<LatLng>().ToList()); return this; }
	}

	public class Polygon : Java.Lang.Object {
		readonly Android.Gms.Maps.GoogleMap map;
		internal Polygon(Android.Gms.Maps.GoogleMap map, PolygonOptions o) {
			this.map = map; Points = o.Points.ToList(); Holes = o.Holes.ToList(); Visible = o.IsVisible;
			StrokeWidth = o.StrokeWidth; StrokeColor = o.StrokeColor; FillColor = o.FillColor;
		}
		public IList<LatLng> Points { get; }
		public IList<List<LatLng>> Holes { get; }
		public bool Visible { get; set; }
		public float StrokeWidth { get; set; }
		public int StrokeColor { get; set; }
		public int FillColor { get; set; }
		public void Remove() => map.Polygons.Remove(this);
	}
}
