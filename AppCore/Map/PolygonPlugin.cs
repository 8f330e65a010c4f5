/*
 * Draws a list of places on the Google map while the plugin's toggle is active, either as pins
 * with name labels or as coloured polygons with optional names. UpdatePlaces runs when the toggle
 * changes, or when Places is replaced on a ready, active map; it removes everything it drew before
 * and redraws. ShowAll fits the camera to all polygon vertices, retrying until the map accepts the
 * move. Taps on drawn markers are forwarded to the map's DoTap.
 */
using System;
using PerpetualEngine.Storage;
using AppCore.Geo;
using Android.Gms.Maps.Model;
using Android.Gms.Maps;
using Android.Content;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Runtime;
using static AppCore.Map.Map;
using AppCore.InputForm;
using AppCore.Droid;
using Newtonsoft.Json;
using Exception = System.Exception;

namespace AppCore.Map
{
    public class PolygonPlugin : Plugin
    {
        public bool ShowEverything;


        public bool ShowPinsForPlaces
        {
            get;
            set;
        }

        public bool ShowNames
        {
            get;
            set;
        }


        /// <summary>
        /// Read only when ToggleActionItem first builds the item, so changing it later does not
        /// change an existing button.
        /// </summary>
        protected char Icon { get; set; } = AppIcon.fleet_view_field_L;
        bool showActionItem = true;
        private List<Place> places;
        /// <summary>
        /// Everything drawn by the last UpdatePlaces, kept so the next call can remove it from the
        /// map before redrawing.
        /// </summary>
        List<Marker> markers = new List<Marker>();
        List<Android.Gms.Maps.Model.Polygon> polygons = new List<Android.Gms.Maps.Model.Polygon>();

        ToggleActionItem actionItem;
        private Geo.Box boundingBox;

		public PolygonPlugin(InfoArea infoField = null) : base(infoField)
        {
        }

        public PolygonPlugin(bool showActionItem) 
            : base(null)
        {
            this.showActionItem = showActionItem;
        }

        public List<Place> Places
        {
            get
            {
                return places;
            }
            set
            {
                places = value;
                if(Activate && IsReady)
                {
                    UpdatePlaces();
                }
            }
        }


        public override ToggleActionItem ToggleActionItem
        {
            get
            {
                // With showActionItem false this returns null, so the plugin has no toolbar
                // button.
                if(showActionItem && actionItem == null)
                {
                    actionItem = new ToggleActionItem(Icon, Icon);
                }

                return actionItem;
            }
        }

        protected override void ActivateChanged()
        {
            base.ActivateChanged();
            UpdatePlaces();
        }

        public Geo.Box BoundingBox 
        {
            get
            {
                if(boundingBox != null)
                {
                    return boundingBox;
                }

                // Falls back in order: an assigned box, then the merge of every place's polygon
                // box, then a fixed default box. Merge uses box centres only, so the result spans
                // the centres of the polygons; a place with no Polygon throws here.
                if (Places != null && Places.Any())
                {
                    return Geo.Box.Merge(Places.Select(p => p.Polygon.BoundingBox));
                } 

                return new Geo.Box(new Coordinate(52.0, 7.6), 10000, 1000);
            }
            set { boundingBox = value;}
        }


        void UpdatePlaces()
        {
            markers.ForEach(m => m.Remove());
            markers.Clear();

            polygons.ForEach(p => p.Remove());
            polygons.Clear();

            // Clearing happens before this check, so deactivating or emptying Places removes all
            // drawn shapes.
            if (!Activate || Places == null || Places.Count == 0)
            {
                return;
            }

			foreach (var place in Places)
			{
				if (ShowPinsForPlaces)
				{
					// Pin mode uses place.Center and ignores the polygon entirely.
					var pinMarker = googleMap.AddMarker(new MarkerOptions().SetPosition(place.Center.ToAndroid()).SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.pin_standort)));
					markers.Add(pinMarker);
					// Anchor y 5.0 places the label bitmap five of its own heights above the
					// point, over the pin. The polygon label below uses 1.0, which puts its bottom
					// edge on the point.
					var nameMarker = googleMap.AddMarker(new MarkerOptions().SetPosition(place.Center.ToAndroid()).SetTitle(place.Name).SetIcon(BitmapDescriptorFactory.FromBitmap(DrawSchlagNameBitmap(place.Name))).Anchor(0.5f, 5.0f));
					markers.Add(nameMarker);
				}
				else if (place.Polygon != null && place.Polygon.Coordinates != null && place.Polygon.Coordinates.Count > 0)
				{
					var mapPolygon = place.Polygon.ToAndroid(place.Color);
					var polygon = googleMap.AddPolygon(mapPolygon);

					polygons.Add(polygon);

					if (ShowNames)
					{
						var marker = googleMap.AddMarker(new MarkerOptions().SetPosition(place.Polygon.BoundingBox.Center.ToAndroid()).SetTitle(place.Name).SetIcon(BitmapDescriptorFactory.FromBitmap(DrawSchlagNameBitmap(place.Name))).Anchor(0.5f, 1.0f));
						markers.Add(marker);
					}
				}
			}

			// Set after every non-empty redraw, replacing any previous listener.
			googleMap.SetOnMarkerClickListener(new MarkerClickHandler(map));
        }


        /// <summary>
        /// Declared async void so it can wait between attempts. NewLatLngBounds without a map size
        /// fails until the map view has been laid out, and any exception schedules another attempt
        /// after 200 ms, with no upper limit on retries.
        /// </summary>
        public async void ShowAll()
        {
            try
            {
                googleMap.MoveCamera(UpdateForBox(PlacesCorners));
            }
            catch 
            {
                await Task.Delay(200);
                ShowAll();
            }
        }

        KeyValuePair<Coordinate, Coordinate> PlacesCorners
        {
            get
            {
                // With no places, a fixed small area is used.
                if(!Places.Any())
                {
                    return new KeyValuePair<Coordinate, Coordinate>(new Coordinate(52, 7), new Coordinate(52.1, 7.1));
                }

                // Seeded from the first vertex of the first place so all comparisons start from a
                // real value. Every vertex of every outer ring is then scanned; holes are not.
                var minLatitude = Places.First().Polygon.Coordinates.First().Latitude;
                var maxLatitude = minLatitude;

                var minLongitude = Places.First().Polygon.Coordinates.First().Longitude;
                var maxLongitude = minLongitude;

                foreach (var p in Places)
                {
                    foreach (var c in p.Polygon.Coordinates)
                    {
                        if (c.Latitude < minLatitude)
                        {
                            minLatitude = c.Latitude;
                        }

                        if (c.Latitude > maxLatitude)
                        {
                            maxLatitude = c.Latitude;
                        }

                        if (c.Longitude < minLongitude)
                        {
                            minLongitude = c.Longitude;
                        }

                        if (c.Longitude > maxLongitude)
                        {
                            maxLongitude = c.Longitude;
                        }
                    }
                }

                return new KeyValuePair<Coordinate, Coordinate>(new Coordinate(minLatitude, minLongitude), new Coordinate(maxLatitude, maxLongitude));
            }
        }

        CameraUpdate UpdateForBox(KeyValuePair<Coordinate, Coordinate> corners)
        {
            var bounds = new LatLngBounds(
                new LatLng(corners.Key.Latitude, corners.Key.Longitude),
                new LatLng(corners.Value.Latitude, corners.Value.Longitude));

            var padding = 10; // offset from edges of the map in pixels

            return CameraUpdateFactory.NewLatLngBounds(bounds, padding);
        }


        protected override void Initialized()
        {
            base.Initialized();

            if (ShowEverything)
            {
                ShowAll();
            }
		}


        /// <summary>
        /// Detaches itself after the first fix, so only one camera jump happens per subscription.
        /// </summary>
        void ShowUserLocationOnce(object sender, GoogleMap.MyLocationChangeEventArgs e)
        {
            var userLocation = new LatLng(e.Location.Latitude, e.Location.Longitude);
            googleMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(userLocation, (float)map.zoomLevel));
            googleMap.MyLocationChange -= ShowUserLocationOnce;
        }

        /// <summary>
        /// Renders a name as a white, black-shadowed label bitmap sized exactly to the text bounds.
        /// </summary>
        static Bitmap DrawSchlagNameBitmap(string name)
        {
            try
            {
                using (var paint = new Paint())
                {
                    paint.TextSize = (float)PelreniaTheme.DpToPixels(12);
                    paint.Color = Android.Graphics.Color.White;
                    paint.SetShadowLayer(1f, 1f, 1f, Android.Graphics.Color.Black);
					paint.TextAlign = Paint.Align.Left;
					paint.LinearText = true;
					paint.AntiAlias = true;

					Rect bounds = new Rect();
					paint.GetTextBounds(name, 0, name.Length, bounds);

					var bitmap = Bitmap.CreateBitmap(bounds.Width(), bounds.Height(), Bitmap.Config.Argb8888);

					var c = new Canvas(bitmap);
					// The baseline sits at −bounds.Top so ascenders and descenders both fit: top
					// −20 and bottom 5 give a 25-pixel-high bitmap with its baseline at 20.
					c.DrawText(name, 0f, bounds.Height() - bounds.Bottom, paint);

					return bitmap;
                }
            }
            catch (System.Exception e)
            {

                // Any failure, such as an empty name giving a zero-sized bitmap that CreateBitmap
                // rejects, yields a blank 1×1 bitmap instead.
                return Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888);
            }
        }

        class MarkerClickHandler : Java.Lang.Object, GoogleMap.IOnMarkerClickListener
        {
            Map map;

            public MarkerClickHandler(Map map)
            {
                this.map = map;
            }

            public bool OnMarkerClick(Marker m)
            {
                map.DoTap(new Coordinate(m.Position.Latitude, m.Position.Longitude));
                // Returning true marks the click as handled, so the map skips its default marker
                // behaviour of centring the camera and opening the info window.
                return true;
            }
        }
    }
}
