/*
 * Passes map lifecycle calls on to a fixed list of plugins and coordinates their activation and
 * the map's info button. When the map arrives, SetGoogleMap first initializes every plugin against
 * the Map: it binds toggle items, sets the info button and hooks Show and Hide. It then hands each
 * plugin the GoogleMap and announces the map as shown. Selecting a toggle item switches every
 * other toggleable plugin off first.
 */
using Android.Gms.Maps;
using Android.Graphics;
using Android.Views;
using AppCore.InputForm;
using System.Collections.Generic;
using System.Linq;

namespace AppCore.Map
{
    public class PluginManager
    {
        Map map;
        List<Plugin> plugins;

        public PluginManager(List<Plugin> addOns)
        {
            plugins = addOns;
        }

        private void Init(Map map)
        {
            this.map = map;
            var activated = false;
            foreach (var plugin in plugins)
            {
                var item = plugin.ToggleActionItem;

                plugin.SetMap(map);

                // Once any plugin is active, later ones are switched off. Plugins without a toggle
                // item still read as active afterward, because Activate is always true for them.
                if (activated && plugin.Activate)
                    plugin.Activate = false;

                if (plugin.Activate)
                    activated = true;

                if(item != null)
                {
                    // Each handler activates its own plugin, since foreach gives every iteration a
                    // fresh loop variable.
                    item.SelectionChanged += (bool sel) => ActivatePlugin(plugin, sel);
                    // Syncs the item with the plugin's settled state.
                    item.IsSelected = plugin.Activate;
                }

                // This only ever turns the button on.
                if (plugin.Activate && plugin.InfoArea != null)
                    map.InfoOverlayButtonVisible = true;
            }

            map.Show += () =>
            {
                foreach (var plugin in plugins)
                    plugin.MapShown();
            };

            map.Hide += () =>
            {
                foreach (var plugin in plugins)
                    plugin.MapHidden();
            };
        }

        void ActivatePlugin(Plugin plugin, bool active)
        {
            // When an inactive plugin is switched on, all toggleable plugins are turned off first,
            // so it becomes the only active toggle; switching off skips this step.
            if(!plugin.Activate)
                foreach (var addOn in plugins)
                    if (addOn.ToggleActionItem != null)
                        addOn.Activate = false;

            plugin.Activate = active;

            // The button follows only the plugin just changed.
            map.InfoOverlayButtonVisible = plugin.InfoArea != null && active;
        }

        public void ShowInfo()
        {
            // Only the first active plugin with an info area is toggled.
            foreach (var plugin in plugins)
                if (plugin.Activate && plugin.InfoArea != null)
                {
                    plugin.ToggleInfo();
                    break;
                }
        }

        public List<ToggleActionItem> ActionItems => plugins.Select(p => p.ToggleActionItem).Where(i => i != null).ToList();

        public void SetGoogleMap(GoogleMap googleMap, Map map)
        {
            // Every plugin has its Map and settled activation before SetGoogleMap replays
            // ActivateChanged and Initialized.
            Init(map);
            foreach (var plugin in plugins)
                plugin.SetGoogleMap(googleMap);

            // A separate loop ensures every plugin holds the map before any MapShown runs.
            foreach (var plugin in plugins)
                plugin.MapShown();
        }

        public void SetMapFragment(SupportMapFragment mapFragment)
        {
            foreach (var plugin in plugins)
                plugin.SetMapFragment(mapFragment);
        }

        public void SetLegendView(ViewGroup legendView)
        {
            foreach (var plugin in plugins)
                plugin.SetLegendView(legendView);
        }
    }
}
