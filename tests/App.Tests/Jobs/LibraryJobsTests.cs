/*
 * End-to-end tests that place library forms no app screen opens onto the demo app's home screen
 * and drive them through the session's text commands, asserting on the text the session renders.
 * The time-tracking test checks break limits, ending the day, sending additions, and publishing of
 * queued work days across a restart. The map test checks field polygons, pins, the legend,
 * position following, and the location permission. Both tests run in the "SharedApp" collection
 * and rely on its shared app, screen and management queues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;
using AppCore;
using AppCore.Geo;
using AppCore.InputForm;
using AppCore.Map;
using ManagementBase;
using Xunit;
using ManagementBase.Data;
using Newtonsoft.Json;
using MapView = AppCore.Map.Map;

namespace App.Tests.Jobs
{
    /// <summary>
    /// The library parts that no screen of the app opens, added to the demo app's screen as the README's
    /// "Library parts" examples do, then used through the host's commands.
    /// </summary>
    [Collection("SharedApp")]
    public class LibraryJobsTests
    {
        static void AddToMenuAndOpen(AppSession app, Func<Form> form, string title)
        {
            // The form is built from the factory on the emulator thread. This means that a call
            // made after a restart gets a fresh form instead of the instance from before it.
            Emulator.Run(() => SharedApp.Screen.Replace(null, form()));
            // Going home first makes the tap on the title reach the newly added menu entry,
            // whatever screen was open before.
            app.Do("home");
            app.Do("tap " + title);
        }

        [Fact]
        public void TimeTrackingDayWithThreeBreaksEndsInTheSummaryAndEveryChangeIsPublishedAlsoAfterARestart()
        {
            using (var app = new AppSession())
            {
                // The form is rebuilt on the second open, so the break shown after the restart
                // must come from state the app kept, not from the old form object.
                Func<Form> zeiterfassung = () => new ZeiterfassungsForm { Icon = AppIcon.icon_zeiterfassung };
                AddToMenuAndOpen(app, zeiterfassung, "Zeiterfassung");
                Assert.Contains("Beginn", app.Do("tap {work_start_L}"));
                Assert.Contains("Weitere Pausen möglich: 3", app.Screen);
                Assert.Contains("1. Pause: 0 Min.", app.Do("tap {work_break_B} Pausen"));
                // The day's UUID is taken from the last queued work-day item, so the count below
                // only counts publish log lines for this day.
                var day = JsonConvert.DeserializeObject<Arbeitstag>(SharedManagementApp.ArbeitstagQueue.Last().Content).UUID;
                // Counts the info-log lines that report publishing a JSON object containing this
                // day's UUID.
                Func<int> published = () => ((string)Report.LogInfoHistory).Split('\n').Count(l => l.Contains("publishing: {") && l.Contains(day));
                // Every item still queued is expected to add exactly one publish line after the
                // restart. For example, 1 line already logged plus 2 queued gives 3.
                var expected = published() + SharedManagementApp.ArbeitstagQueue.Count();

                // Restarted during the break: what was still queued keeps its content and is published.
                app.Restart();
                // Publishing happens in the background after the restart, so the count is polled
                // for up to 15 seconds.
                Assert.True(Emulator.WaitFor(() => published() == expected, TimeSpan.FromSeconds(15)));

                // The break goes on where it was; two more, then no fourth.
                AddToMenuAndOpen(app, zeiterfassung, "Zeiterfassung");
                Assert.Contains("1. Pause: 0 Min.", app.Screen);
                app.Do("tap {work_start_B} Start");
                // Together with the break started before the restart, these two rounds make three
                // breaks, the number the screen offered at the start.
                for (int i = 0; i < 2; i++)
                {
                    app.Do("tap {work_break_B} Pausen");
                    app.Do("tap {work_start_B} Start");
                }
                Assert.Contains("Keine weiteren Pausen möglich | 1. Pause", app.Screen);
                // With three breaks taken, another tap on the break button must not add a fourth.
                Assert.DoesNotContain("4. Pause", app.Do("tap {work_break_B} Pausen"));

                app.Do("enter Tagesnotiz = Zaun repariert");
                Assert.Contains("[dialog] Arbeitstag beenden – Wollen Sie den Arbeitstag jetzt beenden?", app.Do("tap {work_end_B} Arbeitstag beenden"));
                // Answering "Nein" keeps the day running, and the running gross time is still
                // shown.
                Assert.Contains("Brutto bisher", app.Do("tap Nein"));
                app.Do("tap {work_end_B} Arbeitstag beenden");
                app.Do("tap Ja");
                // The day ends after "Ja", and the summary shows zero gross and net time for this
                // run.
                Assert.Contains("Bruttoarbeitszeit | 0 Std. 0 Min.", app.Screen);
                Assert.Contains("Nettoarbeitszeit | 0 Std. 0 Min.", app.Screen);
                Assert.Contains("Tagesnotiz | Zaun repariert", app.Screen);
                app.Do("enter Ergänzungen = und Tor");
                // Sending an addition shows it as its own row and removes the send button.
                Assert.Contains("Ergänzung | und Tor", app.Do("tap Ergänzungen senden"));
                Assert.DoesNotContain("[Ergänzungen senden]", app.Screen);
                // The published JSON carries the day note and the addition joined by a newline.
                Assert.True(Emulator.WaitFor(() => ((string)Report.LogInfoHistory).Contains("\"Tagesnotiz\":\"Zaun repariert\\nund Tor\""), TimeSpan.FromSeconds(15)));
            }
        }

        [Fact]
        public void MapFormShowsFieldsPinsAndLegendFollowsThePositionUntilPannedAndAsksForTheLocationPermission()
        {
            using (var app = new AppSession())
            {
                // The factory builds a field layer with names and a legend, a pin layer for the
                // farm, and a plugin that follows the position.
                Func<Form> weiden = () =>
                {
                    var weide = new Polygon(new List<Coordinate> { new Coordinate(52.00, 7.60), new Coordinate(52.00, 7.61), new Coordinate(52.01, 7.61) });
                    var legend = new ColoredLegendInfoArea(new List<ColoredLegendEntry> { new ColoredLegendEntry { Name = "Weide", Color = 0x33AA33 } });
                    var fields = new PolygonPlugin(legend)
                    {
                        ShowNames = true,
                        ShowEverything = true,
                        Places = new List<MapView.Place> { new MapView.Place { Name = "Weide 1", Polygon = weide, Color = 0x33AA33 } }
                    };
                    var hof = new PolygonPlugin(false) { ShowPinsForPlaces = true, Places = new List<MapView.Place> { new MapView.Place { Name = "Hof", Center = new Coordinate(52.005, 7.62) } } };
                    var map = new MapView(new PluginManager(new List<Plugin> { fields, hof, new AutoFollowPlugin() }));
                    return new MapForm("Weiden", map) { Icon = AppIcon.fleet_view_field_L };
                };
                AddToMenuAndOpen(app, weiden, "Weiden");
                // The initial view is centred on the field polygon's bounds: latitudes 52.00–52.01
                // give 52.005 and longitudes 7.60–7.61 give 7.605. The farm pin shows while the
                // field layer still draws no polygon.
                Assert.Contains("[map satellite 52.005,7.605 zoom 15] polygons: 0, markers: pin, Hof", app.Screen);
                // Tapping the field icon makes the one field polygon appear and adds its name to
                // the markers.
                Assert.Contains("polygons: 1, markers: pin, Hof, Weide 1", app.Do("tap {fleet_view_field_L}"));
                // The information button opens the legend, with the "Weide" entry ticked.
                Assert.Contains("{checkbox_box_checked} | Weide", app.Do("tap {information_B}"));

                // Without the location permission following refuses with the code's message.
                Assert.Contains("[dialog] Position unbekannt", app.Do("tap {icon_location}"));
                app.Do("tap OK");

                // The map is left and opened again after the grant, so the reopened form is what
                // tries following with the permission held.
                app.Do("grant " + Android.Manifest.Permission.AccessFineLocation);
                app.Do("tap Dokumentationen");
                app.Do("home");
                app.Do("tap Weiden");
                Assert.Contains("polygons: 0", app.Do("tap {icon_location}"));
                app.Do("position 52.5,7.7");
                // After a position update and a 5.5 second wait, the view moves to the position at
                // zoom 17.
                Assert.Contains("[map satellite 52.5,7.7 zoom 17]", app.Do("wait 5.5"));

                // Panning ends following, so a later position change leaves the view at the panned
                // point.
                app.Do("pan 51,7");
                app.Do("position 52.7,7.9");
                Assert.Contains("[map satellite 51,7 zoom 17]", app.Do("wait 5.5"));
            }
        }
    }
}
