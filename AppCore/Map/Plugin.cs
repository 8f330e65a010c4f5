/*
 * Base class for map add-ons driven by a PluginManager. It receives the Map, the GoogleMap, the
 * map fragment and a legend container through setters, and exposes virtual hooks for subclasses.
 * Activation is a flag tied to an optional toggle action item; without an item the plugin always
 * reads as active. Activation changes reach ActivateChanged only once a GoogleMap is present.
 * SetGoogleMap replays the change for active plugins and then calls Initialized.
 */
using Android.Gms.Maps;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AppCore.InputForm;

namespace AppCore.Map
{
    using static AppCore.Droid.Resource.Layout;

    public class Plugin
    {
        protected Map map;
        bool activate;
        protected GoogleMap googleMap;
        protected SupportMapFragment mapFragment;
        public ViewGroup LegendContainer;
        public InfoArea InfoArea { get; private set; }

        public virtual ToggleActionItem ToggleActionItem => null;

        public bool Activate
        {
            // With no toggle item, setting false stores the flag, but Activate still reads true.
            get => activate || ToggleActionItem == null;
            set
            {
                // Compares against the computed property, not the field.
                if (Activate != value)
                {
                    activate = value;
                    if (ToggleActionItem != null)
                    {
                        ToggleActionItem.IsSelected = activate;
                        // The item is enabled only while it is selected.
                        ToggleActionItem.Enabled = ToggleActionItem.IsSelected;
                    }

                    // Before the map exists the change is only stored; SetGoogleMap applies it
                    // later.
                    if (IsReady)
                        ActivateChanged();
                }
            }
        }

        protected virtual void ActivateChanged()
        {
            if (!Activate && InfoArea != null)
                InfoArea.Hide();
        }
        protected virtual void Initialized() { }
        public virtual void MapShown() { }
        public virtual void MapHidden() { }

        public Plugin(InfoArea infoField = null)
        {
            InfoArea = infoField;
        }

        /// <summary>
        /// Requires an InfoArea; PluginManager.ShowInfo calls this only for plugins that have one.
        /// </summary>
        public virtual void ToggleInfo()
        {
            InfoArea.ToggleInfo();
        }

        public void SetMap(Map map)
        {
            this.map = map;
        }

        /// <summary>
        /// Splits 0xRRGGBB into [r, g, b] and drops any bits above 24, such as alpha. For example,
        /// 0x3366CC gives [51, 102, 204].
        /// </summary>
        public static int[] RGBFromInt(int rgb)
        {
            return new int[]
            {
                (rgb >> 16) & 0xFF,
                (rgb >> 8) & 0xFF,
                (rgb & 0xFF)
            };
        }

        protected bool IsReady => googleMap != null;

        public void SetGoogleMap(GoogleMap googleMap)
        {
            this.googleMap = googleMap;

            if (Activate)
                ActivateChanged();

            Initialized();
        }

        public void SetMapFragment(SupportMapFragment mapFragment)
        {
            this.mapFragment = mapFragment;
            MapFragmentChanged();
        }

        protected virtual void MapFragmentChanged() { }

        public void SetLegendView(ViewGroup legendContainer)
        {
            LegendContainer = legendContainer;
            // The info area builds its hidden content inside this container.
            if (InfoArea != null)
                InfoArea.SetContainer(LegendContainer);
        }

        public static Android.Graphics.Color ColorFromRGB(int rgb, byte alpha)
        {
            var rgba = RGBFromInt(rgb);
            var r = rgba[0];
            var g = rgba[1];
            var b = rgba[2];
            // Android's Color takes red, green, blue and then alpha, each from 0 to 255.
            return new Android.Graphics.Color(r, g, b, alpha);
        }
    }
}
