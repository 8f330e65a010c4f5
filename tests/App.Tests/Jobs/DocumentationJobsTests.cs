/*
 * Drives a new AppSession in each test through the documentation overview, the choice of a type,
 * drafts, sending and sharing, checking the printed screen. Disposing a session shuts the emulator
 * down, deletes its data folder and fails if the emulator recorded errors. One test pairs with a
 * TestDispatcher instead of demo mode, and stops and restarts the dispatcher to show a queued
 * upload. A restart keeps the data folder, so whatever shows afterwards was stored.
 */
using System;
using System.IO;
using System.Linq;
using Android.StandIn;
using Android.Views;
using Xunit;

namespace App.Tests.Jobs
{
    /// <summary>The documentation overview, choosing a type, a documentation waiting across a restart (paired), drafts, sharing (demo mode).</summary>
    [Collection("SharedApp")]
    public class DocumentationJobsTests
    {
        /// <summary>
        /// The same permission name is used to read the refused request and to grant the
        /// permission.
        /// </summary>
        const string Storage = "android.permission.WRITE_EXTERNAL_STORAGE";

        /// <summary>Neu → Brunst → animal 110 → Senden, then the sent list.</summary>
        static void SendBrunst(AppSession app)
        {
            app.Do("tap Neu");
            app.Do("tap Brunst");
            app.Do("tap Tier");
            app.Do("tap 110");
            app.Do("tap Senden");
            // Switches to the sent tab so that callers can wait for the sent entry.
            app.Do("tap Letzte Buchungen");
        }

        [Fact]
        public void OverviewHasDraftAndSentGroupsAndNeu()
        {
            using (var app = new AppSession())
            {
                // The starred tab is the selected one.
                Assert.Contains("[*Offene Buchungen]", app.Screen);
                Assert.Contains("[Letzte Buchungen]", app.Screen);
                Assert.Contains("Über Tap auf „Neu“ kann eine neue Dokumentation angelegt werden", app.Screen);
                Assert.Contains("Neu]]", app.Screen);

                // Back on the first tab, the hint is there once.
                app.Do("tap Letzte Buchungen");
                Assert.Contains("Über Tap auf „Neu“", app.Do("tap Offene Buchungen"));
                // Runs the view lookup on the emulator. Exactly one child in the empty view shows
                // that the hint is not added again each time the tab is switched.
                Assert.Equal(1, Emulator.Run(() => Emulator.CurrentActivity.FindViewById<ViewGroup>(global::AppCore.Droid.Resource.Id.content_frame)
                    .FindViewById<ViewGroup>(global::AppCore.Droid.Resource.Id.empty).ChildCount));
            }
        }

        [Fact]
        public void TypesFollowTheMasterDataAndAreDisabledWithoutAFarmWhoseChoiceIsRemembered()
        {
            using (var app = new AppSession())
            {
                app.Do("tap Neu");
                // Both farms are chosen at the start.
                Assert.Contains("- Betriebe | Hof Berger, Hof Leitner", app.Screen);
                var types = new[] { "Brunst", "Besamung", "Trächtigkeitsuntersuchung", "Trockenstellung", "Kalbung", "Absetzen", "Zugang",
                    "Abgang", "Behandlung", "Gewichtserfassung", "Kommentar", "Umsetzung", "Tiererkennung", "Ohrmarkenbestellung" };
                // "\r" is removed so that "\n" right after the name shows the type line has no
                // "(disabled)" mark.
                Assert.All(types, t => Assert.Contains("- " + t + "\n", app.Screen.Replace("\r", "")));

                app.Do("tap Betriebe");
                app.Do("tap Hof Berger");
                app.Do("tap Hof Leitner");
                // Tapping both farms deselects them, and with no farm chosen the types are
                // disabled.
                app.Do("tap OK");
                Assert.Contains("- Brunst (disabled)", app.Screen);
                Assert.Contains("- Ohrmarkenbestellung (disabled)", app.Screen);

                app.Do("tap Betriebe");
                app.Do("tap Hof Leitner");
                // Choosing one farm enables every type again.
                app.Do("tap OK");
                Assert.DoesNotContain("(disabled)", app.Screen);

                app.Restart();
                app.WaitFor("== MainActivity");
                app.Do("tap Neu");
                // After the restart only the one farm is still chosen.
                Assert.Contains("- Betriebe | Hof Leitner\n", app.Screen.Replace("\r", ""));
            }
        }

        [Fact]
        public void PairedABrunstSentWhileTheDispatcherIsDownOutlastsARestartArrivesOnceAndPullToRefreshGivesItsMessage()
        {
            using (var dispatcher = new TestDispatcher())
            {
                var server = dispatcher.Server;
                using (var app = new AppSession(demo: false))
                {
                    app.Pair(server.Tan);
                    app.WaitFor("== MainActivity: Dokumentationen");
                    // With the dispatcher down, the documentation stays queued and shows the
                    // sending icon.
                    server.Stop();
                    SendBrunst(app);
                    app.WaitFor("[image nachricht_versenden] | Brunst | Kuh: 110");
                    // dispatcher.Restart runs while the app is stopped and replaces
                    // dispatcher.Server with a new instance on the same port.
                    app.Restart(dispatcher.Restart);
                    app.Do("tap Letzte Buchungen");
                    app.WaitFor("[image nachricht_versandt] | Brunst | Kuh: 110");
                    // server still points to the stopped instance, which got nothing. The new
                    // instance got exactly one upload.
                    Assert.Empty(server.Uploads);
                    Assert.Equal("TierBrDokumentation", dispatcher.Server.Uploads.Single().ContentId);

                    // Uses the screen from the refresh itself if it already has a toast, and
                    // otherwise waits for one.
                    Func<string> refresh = () => { var screen = app.Do("refresh"); return screen.Contains("[toast]") ? screen : app.WaitFor("[toast]"); };
                    refresh(); // may still load the master data that the dispatcher queued at pairing
                    Assert.Contains("[toast] Keine neuen Stammdaten vorhanden", refresh());
                }
            }
        }

        [Fact]
        public void DraftStaysOverARestartReopensWithItsFieldsAndIsDiscarded()
        {
            using (var app = new AppSession())
            {
                app.Do("tap Neu");
                app.Do("tap Kommentar");
                app.Do("tap Tier");
                app.Do("tap 140");
                app.Do("tap Aktion");
                app.Do("tap Klauenpflege");
                app.Do("tap Kommentar");
                app.Do("tap Tier unruhig");
                // Back keeps the form as a draft, summarized by the animal on the overview.
                app.Do("back");
                Assert.Contains("- Kommentar | Kuh: 140", app.Screen);

                app.Restart();
                // Waits because the restarted app may take time to list its drafts.
                app.WaitFor("- Kommentar | Kuh: 140");
                app.Do("tap Kommentar");
                Assert.Contains("- Tier | 140", app.Screen);
                Assert.Contains("- Aktion | Klauenpflege", app.Screen);
                Assert.Contains("- Kommentar | Tier unruhig", app.Screen);

                app.Do("tap Buchung verwerfen");
                Assert.Contains("== MainActivity: Dokumentationen", app.Screen);
                Assert.DoesNotContain("Kuh: 140", app.Screen);
            }
        }

        [Fact]
        public void ShareAsksForStorageThenWritesTheImageAndStartsTheChooser()
        {
            using (var app = new AppSession())
            {
                SendBrunst(app);
                app.WaitFor("nachricht_versandt");
                app.Do("tap Brunst");
                Assert.Contains("Teilen", app.Screen);

                app.Do("tap Teilen");
                // The first tap only asks for storage and is refused, so no chooser starts.
                Assert.Contains("[permission request] " + Storage + " (denied)", app.Screen);
                Assert.DoesNotContain("[intent]", app.Screen);

                app.Do("grant " + Storage);
                // The screen after "wait 2" is added to the tap's screen, since the chooser intent
                // may come after the tap returns.
                var screens = app.Do("tap Teilen") + app.Do("wait 2");
                Assert.Contains("[intent] android.intent.action.CHOOSER → android.intent.action.SEND image/png content://", screens);
                Assert.Contains("/Finished_Documentation.png", screens);
                // The image lands under "external" in the session's data folder.
                Assert.True(File.Exists(Path.Combine(app.DataDir, "external", "Finished_Documentation.png")));
            }
        }
    }
}
