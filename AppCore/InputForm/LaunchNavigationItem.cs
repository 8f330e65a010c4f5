/*
 * An action item that opens a Google Maps URL through a view intent when tapped, using coordinates
 * before an address. A tap with no location and an empty address does nothing. Each of the two
 * paths records an analytics event that names the input used, then starts the intent.
 */
using System;
using System.Globalization;
using Android.Content;
using Android.Net;
using AppCore.Geo;

namespace AppCore.InputForm
{
    public class LaunchNavigationItem : ActionItem
    {
        public Coordinate Location;
        public string Address, PinLabel = Translate.Zielort;
        public LaunchNavigationItem(string name) : base(name)
        {
            Tapped += () =>
            {
                if (Location != null)
                {
                    SharedApp.Analytics.TrackEvent("field", "field_navigation", "location");
                    Open(Location);
                }
                else if (!string.IsNullOrEmpty(Address))
                {
                    SharedApp.Analytics.TrackEvent("field", "field_navigation", "address");
                    Open(Address);
                }
            };

            Icon = AppIcon.routing_T;
        }
        void Open(string address)
        {
            // The address is percent-escaped, so spaces or '&' in it cannot break the query
            // string.
            OpenUrl($"http://maps.google.com/maps?q={System.Uri.EscapeDataString(address)}&mode=c");
        }
        void Open(Coordinate location)
        {
            // Invariant culture keeps the decimal point. In a German locale, 48.1 would otherwise
            // print as "48,1" and split the coordinate in two.
            OpenUrl(String.Format(CultureInfo.InvariantCulture, "http://maps.google.com/maps?daddr={0},{1}&mode=c", location.Latitude, location.Longitude));
        }
        void OpenUrl(string url)
        {
            Report.UIFlow(this, "starting navigation");
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            // Without a current activity, nothing is started.
            SharedApp.CurrentActivity?.StartActivity(intent);
        }
    }
}
