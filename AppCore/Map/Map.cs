/*
 * Hosts a Google map in a support map fragment and coordinates it with a plugin manager, a bottom
 * toolbar built from a form's action items, and a legend panel. CreateView inflates the layout,
 * records the context and adds the fragment. ResumeAsync then wires the toolbar and requests the
 * map. Its arrival in OnMapReady sets gestures and the zoom-based tile switch, hands the map and
 * legend to the plugins, and raises MapReady. Reset drops the map and its handlers, so the next
 * resume requests it again.
 */
using Android.Gms.Common;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using System.Collections.Generic;
using System.Collections.Specialized;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Widget;
using System.Linq;
using AppCore.Droid;
using AppCore.InputForm;
using AppCore.Geo;
using System;
using System.Threading.Tasks;
using AndroidX.Fragment.App;

namespace AppCore.Map
{
    using static AppCore.Droid.Resource.Layout;

    public class Map : Java.Lang.Object, IOnMapReadyCallback
    {
        public struct Place
        {
            public AppCore.Geo.Polygon Polygon;
            public Coordinate Center;
            string name;
            public int? Color;
            /// <summary>
            /// Reading Name on an unset place gives an empty string rather than null.
            /// </summary>
            public string Name
            {
                get => name ?? "";
                set => name = value;
            }
        }

        SupportMapFragment mapFragment;
        GoogleMap googleMap;
        /// <summary>
        /// The delegates are kept so Reset can unsubscribe exactly the ones added in OnMapReady.
        /// </summary>
        EventHandler<GoogleMap.MapClickEventArgs> mapClick;
        EventHandler<GoogleMap.CameraChangeEventArgs> cameraChange;
        public FragmentManager FragmentManager;
        public PluginManager PluginManager { get; private set; }
        /// <summary>
        /// These callbacks start as no-ops, so they can be invoked or extended with += without null
        /// checks.
        /// </summary>
        public Action<Form> OnOpen = f => { };
        public Action Show = () => { };
        public Action Hide = () => { };
        LinearLayout bottomToolbar;
        ViewGroup legend;
        Button infoOverlayButton;
        bool infoOverlayButtonVisible = false;

        /// <summary>
        /// Empty default handlers let these events be raised without a null check.
        /// </summary>
        public event Action MapReady = () => { };
        public event Action<Coordinate> Tap = c => { };

        /// <summary>
        /// Width in pixels that CalculateZoomLevel assumes for the screen.
        /// </summary>
        double displayWidthInPixels = 320;
        public readonly int zoomLevel = 17;
        /// <summary>
        /// Zoom threshold for the camera handler: below 11 it shows normal tiles, and at 11 or
        /// above it shows satellite tiles.
        /// </summary>
        readonly int satelliteZoomLevel = 11;

        public Map(PluginManager pluginManager, bool enableWeather = false)
        {
            PluginManager = pluginManager;
        }

        public string Name { get; set; }

        public void DoTap(Coordinate coordinate) => Tap(coordinate);

        public Context Context { get; private set; }

        public bool IsMapFragmentDetached { get; private set; }

        /// <summary>
        /// Runtime permission checks exist only from Android 6 (M) on; earlier versions grant
        /// permissions at install, so the result is true. This reads Context, so it needs
        /// CreateView to have run.
        /// </summary>
        public bool HasLocationPermission => Build.VERSION.SdkInt >= BuildVersionCodes.M
                       ? Context.CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Permission.Granted
                       : true;

        public void OnMapReady(GoogleMap map)
        {
            googleMap = map;
            // Google Maps throws if the location layer is enabled without permission, hence the
            // guard. The check repeats on each Show, so a permission granted later also takes
            // effect.
            SetMyLocationEnabled();
            Show += SetMyLocationEnabled;

            googleMap.UiSettings.RotateGesturesEnabled = false;
            googleMap.UiSettings.MyLocationButtonEnabled = false;
            // SetGoogleMap initializes the plugins, which may turn the info button on; the legend
            // then goes to their info areas.
            PluginManager.SetGoogleMap(googleMap, this);
            PluginManager.SetLegendView(legend);

            // Map taps and marker taps both end in the Tap event as plain coordinates.
            googleMap.MapClick += mapClick = (object sender, GoogleMap.MapClickEventArgs e) =>
                {
                    var pos = e.Point;
                    Tap(new Coordinate(pos.Latitude, pos.Longitude));
                };

            googleMap.CameraChange += cameraChange = (object sender, GoogleMap.CameraChangeEventArgs e) =>
            {
                // For example, a zoom of 10.5 switches to normal tiles and a zoom of 17 to
                // satellite; the type is assigned only when it differs.
                if (e.Position.Zoom < satelliteZoomLevel)
                {
                    if (googleMap.MapType != GoogleMap.MapTypeNormal) googleMap.MapType = GoogleMap.MapTypeNormal;
                }
                else
                {
                    if (googleMap.MapType != GoogleMap.MapTypeSatellite) googleMap.MapType = GoogleMap.MapTypeSatellite;
                }
            };

            // Raised last, once the plugins hold the map.
            MapReady();
        }

        void SetMyLocationEnabled()
        {
            if (HasLocationPermission)
                googleMap.MyLocationEnabled = true;
        }

        public View CreateView(LayoutInflater inflater, ViewGroup container)
        {
            // Inflated without attaching; the caller adds the returned view.
            var view = inflater.Inflate(MapWithOverlayLayout, container, false);
            bottomToolbar = view.FindViewById<LinearLayout>(Resource.Id.bottomToolbar);
            legend = view.FindViewById<ViewGroup>(Resource.Id.legend);

            infoOverlayButton = view.FindViewById<Button>(Resource.Id.button_legend);
            // The button shows a glyph from the icon font asset, named by LabelItem.IconFont plus
            // ".ttf".
            infoOverlayButton.Typeface = Typeface.CreateFromAsset(view.Context.Assets,
                                                               AppCore.InputForm.LabelItem.IconFont + ".ttf");
            infoOverlayButton.Text = AppIcon.information_B.ToString();
            infoOverlayButton.TextSize = 40;
            infoOverlayButton.Click += (sender, e) => PluginManager.ShowInfo();
            // Applies any visibility chosen through InfoOverlayButtonVisible before the button
            // existed.
            infoOverlayButton.Visibility = infoOverlayButtonVisible ? ViewStates.Visible : ViewStates.Invisible;

            // Context must be set before InitMapFragment, whose Play Services check uses it.
            // FragmentManager must also be assigned by the caller beforehand.
            Context = inflater.Context;
            InitMapFragment();
            return view;
        }

        public bool InfoOverlayButtonVisible
        {
            get => infoOverlayButtonVisible;
            set
            {
                // The field is updated even when the button does not exist yet; CreateView applies
                // the stored value later.
                if (value != infoOverlayButtonVisible)
                {
                    infoOverlayButtonVisible = value;
                    if (infoOverlayButton != null)
                    {
                        infoOverlayButton.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
                    }
                }
            }
        }

        public async void ResumeAsync()
        {
            // When Play Services are unavailable, neither the toolbar nor the map is set up.
            if (!CheckForPlayServices(Context))
                return;
            if (Form != null)
            {
                Form.FormActionItems.CollectionChanged += OnFormActionItemsChanged;
                // The handler ignores its arguments, so calling it with nulls builds the toolbar
                // from the current items once.
                OnFormActionItemsChanged(null, null);
            }
            // Requests the map only if none is held; see SetupMapIfNeeded.
            SetupMapIfNeeded();
        }

        public void Pause()
        {
            // Cleared again in SetupMapIfNeeded on the next resume.
            IsMapFragmentDetached = true;
            // Removes the handler added in ResumeAsync, so resume and pause cycles do not stack
            // handlers; Form must be the same instance as at resume.
            if (Form != null)
                Form.FormActionItems.CollectionChanged -= OnFormActionItemsChanged;
            CheckForPlayServices(Context);
        }

        public void OnFormActionItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Rebuilds the whole toolbar from a snapshot list of the current items.
            SetToolbarActions(Form.FormActionItems.ToList());
        }

        private void SetToolbarActions(List<ActionItem> actionItems)
        {
            // Existing buttons are deregistered before they are removed from the toolbar.
            DeregisterToolbarButtons();
            // Before CreateView there is no toolbar, so nothing is built.
            if (bottomToolbar == null) return;

            bottomToolbar.RemoveAllViews();

            foreach (var actionItem in actionItems)
            {
                var toolbarButton = LayoutInflater.From(SharedApp.Context).
                        Inflate(Resource.Layout.ToolbarButton, bottomToolbar, false) as ToolbarButton;
                toolbarButton.Init(actionItem);
                bottomToolbar.AddView(toolbarButton);
                // A spacer follows every button except the last, yet a single button still gets
                // one: three items give B S B S B, and one item gives B S.
                if (actionItem != actionItems.Last() || actionItems.Count() == 1)
                    LayoutInflater.From(SharedApp.Context).Inflate(ToolbarSpacing, bottomToolbar, true);
            }

            // An empty item list hides the toolbar and frees its space.
            bottomToolbar.Visibility = actionItems.Any() ? ViewStates.Visible : ViewStates.Gone;
        }

        private void DeregisterToolbarButtons()
        {
            if (bottomToolbar == null) return;
            // Only ToolbarButton children are deregistered; spacer views are skipped.
            for (var i = 0; i < bottomToolbar.ChildCount; i++)
            {
                var view = bottomToolbar.GetChildAt(i);
                if (view is ToolbarButton)
                    (view as ToolbarButton).Deregister();
            }
        }

        private void InitMapFragment()
        {
            if (!CheckForPlayServices(Context))
                return;

            // The fragment is created once and then reused, and only a newly created fragment is
            // handed to the plugins.
            if (mapFragment == null)
            {
                Report.UIFlow(this, "creating new map fragment");
                // Starts with satellite tiles, the compass on and zoom buttons off. OnMapReady
                // later turns rotate gestures off, and the camera handler switches tiles by zoom.
                var mapOptions = new GoogleMapOptions()
                    .InvokeMapType(GoogleMap.MapTypeSatellite)
                    .InvokeCompassEnabled(true)
                    .InvokeZoomControlsEnabled(false)
                    .InvokeRotateGesturesEnabled(true);

                mapFragment = SupportMapFragment.NewInstance(mapOptions);
                PluginManager.SetMapFragment(mapFragment);
            }

            // Adds the fragment under the tag "map" into the mapWithOverlay container on each
            // call.
            FragmentManager.BeginTransaction()
                .Add(Resource.Id.mapWithOverlay, mapFragment, "map")
                .Commit();
        }

        /// <summary>
        /// Clears the map so the next resume requests it again via GetMapAsync; its handlers go
        /// with it, so a map that is handed in again gets them once.
        /// </summary>
        public void Reset()
        {
            if (googleMap != null)
            {
                googleMap.MapClick -= mapClick;
                googleMap.CameraChange -= cameraChange;
            }
            googleMap = null;
            // Without this, a later Show would run SetMyLocationEnabled against the null map.
            Show -= SetMyLocationEnabled;
        }

        private void SetupMapIfNeeded()
        {
            // Clears the detached flag set by Pause.
            IsMapFragmentDetached = false;
            if (googleMap == null)
            {
                // The map arrives asynchronously in OnMapReady.
                mapFragment.GetMapAsync(this);
            }
        }

        public Task MoveTo(Box box)
        {
            googleMap.AnimateCamera(UpdateForBox(box));
            // Returns an already completed task; the camera animation is not awaited.
            return Task.Delay(0);
        }

        private CameraUpdate UpdateForBox(Box box)
        {
            // The larger side of the box decides the zoom.
            double dim = box.Width > box.Height ? box.Width : box.Height;

            // Ten times the larger side is passed to CalculateZoomLevel as the width to show.
            return CameraUpdateFactory.NewLatLngZoom(
                     box.Center.ToAndroid(),
                     (float)CalculateZoomLevel(dim * 10, 52));
        }

        /// <summary>
        /// Fits the camera to two corners with 10 pixels of padding; LatLngBounds takes Key as the
        /// southwest corner and Value as the northeast corner.
        /// </summary>
        private CameraUpdate UpdateForBox(KeyValuePair<Coordinate, Coordinate> corners)
        {
            return CameraUpdateFactory.NewLatLngBounds(new LatLngBounds(
                                            new LatLng(corners.Key.Latitude, corners.Key.Longitude),
                                            new LatLng(corners.Value.Latitude, corners.Value.Longitude)),
                                            10);
        }

        /// <summary>
        /// Starts at level 1 with the equator spread over 256 pixels and doubles the detail until
        /// the screen width covers no more than widthInMeters. For example, 1000 m on 320 px starts
        /// at about 156,544 m/px, which is about 50,094 km of screen width. After 16 halvings the
        /// screen covers about 764 m, which gives level 17.
        /// </summary>
        private int CalculateZoomLevel(double widthInMeters, double latitude = 52)
        {
            double equatorLength = 40075004; // in meters
            double widthInPixels = displayWidthInPixels;
            double metersPerPixel = equatorLength / 256;
            int zoomLevel = 1;
            while ((metersPerPixel * widthInPixels) > widthInMeters)
            {
                metersPerPixel /= 2;
                ++zoomLevel;
            }

            return zoomLevel;
        }

        public Task MoveTo(Coordinate c)
        {
            googleMap.AnimateCamera(CameraUpdateFactory.NewLatLng(c.ToAndroid()));
            return Task.Delay(0);
        }

        public void SetZoom(double extend)
        {
            var center = googleMap.Projection.VisibleRegion.LatLngBounds.Center;

            // extend is treated as meters. Multiplying by 180 over the circumference gives degrees
            // for half of extend, so the box spans extend in each direction. Longitude is widened
            // by 1/cos(latitude). For example, 1000 at 60° gives latDelta ≈ 0.00449° and lonDelta
            // ≈ 0.00898°.
            var lonDelta = extend / (40075017 * Math.Cos(center.Latitude / 180 * Math.PI)) * 180;
            var latDelta = extend / 4.0075017E7 * 180;

            var mapBox = new LatLngBounds(
                new LatLng(center.Latitude - latDelta, center.Longitude - lonDelta),
                new LatLng(center.Latitude + latDelta, center.Longitude + lonDelta)
            );

            // A bounds update with padding throws if the map view has not been laid out yet. Any
            // failure is retried on the UI thread after 200 ms, and this repeats until a call
            // succeeds.
            try
            {
                googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(mapBox, 10));
            }
            catch
            {
                Task.Run(async () =>
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(200));
                    UIThread.Run(() => SetZoom(extend));
                });
            }
        }

        /// <summary>
        /// Uses Coordinate.DistanceTo to measure the visible region's width along its southern edge
        /// and its height along its western edge.
        /// </summary>
        public double GetMinimumMapExtend()
        {
            var south = googleMap.Projection.VisibleRegion.LatLngBounds.Southwest.Latitude;
            var north = googleMap.Projection.VisibleRegion.LatLngBounds.Northeast.Latitude;
            var west = googleMap.Projection.VisibleRegion.LatLngBounds.Southwest.Longitude;
            var east = googleMap.Projection.VisibleRegion.LatLngBounds.Northeast.Longitude;

            Coordinate mapSW = new Coordinate(south, west);
            Coordinate mapSE = new Coordinate(south, east);

            double mapWidth = mapSW.DistanceTo(mapSE);

            mapSW = new Coordinate(south, west);
            mapSE = new Coordinate(north, west);

            double mapHeight = mapSW.DistanceTo(mapSE);

            // Returns the smaller side, so the result always fits in both directions.
            return Math.Min(mapWidth, mapHeight);
        }

        public Form Form { get; set; }

        public void Open(Form form) => OnOpen(form);

        /// <summary>
        /// Any result other than success gives false.
        /// </summary>
        static bool CheckForPlayServices(Context context)
        {
            try
            {
                var resultCode = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(context);
                return resultCode == ConnectionResult.Success;
            }
            catch (Exception ex)
            {
                ex.Data["Details"] = "Play Services not available.";
                // The exception gets a "Details" entry and is rethrown with its original stack
                // trace.
                throw;
            }
        }

        public void ToggleLegend()
        {
            // Switches between Visible and Invisible, so the legend keeps its layout space while
            // hidden.
            if (legend.Visibility == ViewStates.Visible)
                legend.Visibility = ViewStates.Invisible;
            else legend.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Turns marker clicks into the same Tap event that map clicks raise.
        /// </summary>
        class MarkerClickHandler : Java.Lang.Object, GoogleMap.IOnMarkerClickListener
        {
            Map map;

            public MarkerClickHandler(Map map)
            {
                this.map = map;
            }

            public bool OnMarkerClick(Marker m)
            {
                map.Tap(new Coordinate(m.Position.Latitude, m.Position.Longitude));
                // Returning true consumes the click, so the map's default marker behavior (camera
                // move, info window) does not run.
                return true;
            }
        }
    }
}
