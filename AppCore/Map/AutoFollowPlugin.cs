/*
 * Keeps the map camera on the user's GPS position while the toggle is active, and switches the
 * toggle off once the camera is found away from where it was last left. Initialized stores every
 * location fix. MapShown starts a 5-second repeating timer that calls UpdateFollowing, which
 * either moves the camera to the stored fix or turns Activate off if the camera target changed
 * since the previous tick. MapHidden clears the timer and removes the location-enabled handler
 * that MapShown added, so the two are meant to be called in pairs.
 */
using System;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Gms.Maps;
using PerpetualEngine.Storage;
using Android.Util;
using PerpetualEngine.Location;
using AppCore.Geo;
using Exception = System.Exception;
using AppCore.InputForm;

namespace AppCore.Map
{
    public class AutoFollowPlugin : Plugin
    {
        /// <summary>
        /// Created once and reused across show/hide cycles; MapHidden only clears its schedule.
        /// </summary>
        PerpetualEngine.SimpleTimer followingTimer;
        ToggleActionItem actionItem;
        /// <summary>
        /// Camera target recorded at the end of the previous tick; null means the next tick cannot
        /// count as a change.
        /// </summary>
        LatLng lastCameraPosition;
        LatLng lastGpsPosition;

        public override void MapShown()
        {
            base.MapShown();
            LocationManager.IsLocationEnabledChanged += OnLocationEnabledChanged;
            if (Activate)
            {			
                StartFollowing();
            }

            if (followingTimer == null)
            {
                followingTimer = PerpetualEngine.SimpleTimer.Create();
            }
            followingTimer.Repeat(TimeSpan.FromSeconds(5), UpdateFollowing, true);
        }

        public override void MapHidden()
        {
            base.MapHidden();
            if(followingTimer != null)
            {
                followingTimer.Clear();
            }

            if (Activate)
            {
                StopFollowing();
            }
            LocationManager.IsLocationEnabledChanged -= OnLocationEnabledChanged;
        }

        public override ToggleActionItem ToggleActionItem
        {
            get
            {
                if(actionItem == null)
                {
                    actionItem = new ToggleActionItem(AppIcon.icon_location, AppIcon.icon_location);
                }

                return actionItem;
            }
        }

        protected override void ActivateChanged()
        {
            base.ActivateChanged();

            // Turning following on while permission is missing or GPS is off shows an alert and
            // flips Activate straight back to false instead of starting.
            if (Activate && ShowDialogIfLocationUnavailable())
            {
                Activate = !Activate;
                return;
            }

            if (Activate)
            {
                StartFollowing();
            }
            else
            {
                StopFollowing();
            }
        }

        /// <summary>
        /// Startet den Automatischen Kartenpositions-folger
        /// </summary>
        void StartFollowing()
        {
            Report.UIFlow(this, "StartFollowing");
            StartFollowingNative();
        }

        /// <summary>
        /// Beendet den Automatischen Kartenpositions-folger
        /// </summary>
        void StopFollowing()
        {
            Report.UIFlow(this, "StopFollowing");
            StopFollowingNative();
        }
        
        /// <summary>
        /// Entfernt die markierung des Buttons 
        /// </summary>
        void DeactivateFollowing()
        {
            Activate = false;
        }

        /// <summary>
        /// Only ever turns following off: when it is active and location becomes disabled, Activate
        /// becomes false. Enabling location does not switch it back on.
        /// </summary>
        void OnLocationEnabledChanged(bool enabled)
        {
            if(Activate)
            {
                Activate = enabled;
            }
        }

        protected override void Initialized()
        {
            googleMap.MyLocationChange += (sender, e) =>
            {
                lastGpsPosition = new LatLng(e.Location.Latitude, e.Location.Longitude);
            };
        }


        void StartFollowingNative()
        {
            // Forgets the old camera target, so the first tick after activation moves the camera
            // instead of reading a stale position as user panning.
            lastCameraPosition = null;
        }

        public void UpdateFollowing()
        {
            //Lassen sich die Koordinaten der Karte ändern?
            //Wenn ja zeigt der Kartenausschnitt nicht auf die GPS-position des Benutzers, dann die position zurücksetzten.
            LatLng currentPosition = googleMap.CameraPosition.Target;
            // Targets are compared exactly; any difference, such as the user dragging the map
            // between ticks, counts as a change.
            bool change = lastCameraPosition != null && (currentPosition.Latitude != lastCameraPosition.Latitude || currentPosition.Longitude != lastCameraPosition.Longitude);

            if (!change)
            {

                //Setzt die Kameraposition nur, wenn die Folge-funktion aktiv ist.
                if (lastGpsPosition != null && Activate)
                    googleMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(lastGpsPosition, (float)map.zoomLevel));

                // Read back after the immediate MoveCamera, so the next tick compares against
                // where this tick left the camera.
                lastCameraPosition = googleMap.CameraPosition.Target;
            }
            else
            {
                DeactivateFollowing();
            }
        }

        void StopFollowingNative()
        {
        }



        /// <summary>
        /// Returns true when an alert was shown. Permission is checked before the location service,
        /// so at most one alert appears per call.
        /// </summary>
        protected bool ShowDialogIfLocationUnavailable()
        {
            if (!map.HasLocationPermission)
            {
                SharedApp.Screen.ShowAlertMessage(
                    Translate.PositionUnbekannt,
                    "Bitte stellen Sie sicher, dass die App ihren Standort verwenden darf. (Einstellungen -> Apps -> Berechtigungen)",
                    Translate.OK);
                return true;
            }

            if (!IsLocationServiceEnabled())
            {
                SharedApp.Screen.ShowAlertMessage(Translate.PositionUnbekannt, Translate.BitteStellenSieSicherDassGPSAktiviertIstEinstellungenStandort, Translate.OK);
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool IsLocationServiceEnabled()
        {
            global::Android.Locations.LocationManager manager = map.Context.GetSystemService(Context.LocationService) as global::Android.Locations.LocationManager;
            // Only the GPS provider counts; network-based location alone reports the service as
            // off.
            if (manager.IsProviderEnabled(global::Android.Locations.LocationManager.GpsProvider))
                return true;

            return false;
        }
    }
}
