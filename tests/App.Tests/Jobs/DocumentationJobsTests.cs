using System;
using System.IO;
using System.Linq;
using Xunit;

namespace App.Tests.Jobs
{
    /// <summary>Jobs 4 to 8: the documentation overview, choosing a type, a form sent, drafts, sharing (demo mode).</summary>
    [Collection("SharedApp")]
    public class DocumentationJobsTests
    {
        const string Storage = "android.permission.WRITE_EXTERNAL_STORAGE";

        /// <summary>Neu → Brunst → animal 110 → Senden, then the sent list.</summary>
        static void SendBrunst(AppSession app)
        {
            app.Do("tap Neu");
            app.Do("tap Brunst");
            app.Do("tap Tier");
            app.Do("tap 110");
            app.Do("tap Senden");
            app.Do("tap Letzte Buchungen");
        }

        [Fact]
        public void Job4_OverviewHasDraftAndSentGroupsNeuAndPullToRefresh()
        {
            using (var app = new AppSession())
            {
                Assert.Contains("[*Offene Buchungen]", app.Screen);
                Assert.Contains("[Letzte Buchungen]", app.Screen);
                Assert.Contains("Über Tap auf „Neu“ kann eine neue Dokumentation angelegt werden", app.Screen);
                Assert.Contains("Neu]]", app.Screen);
                app.Do("refresh");
                Assert.Contains("== MainActivity: Dokumentationen", app.Screen);
            }
        }

        [Fact]
        public void Job5_TypesFollowTheMasterDataAndAreDisabledWithoutAFarmWhoseChoiceIsRemembered()
        {
            using (var app = new AppSession())
            {
                app.Do("tap Neu");
                Assert.Contains("- Betriebe | Hof Berger, Hof Leitner", app.Screen);
                var types = new[] { "Brunst", "Besamung", "Trächtigkeitsuntersuchung", "Trockenstellung", "Kalbung", "Absetzen", "Zugang",
                    "Abgang", "Behandlung", "Gewichtserfassung", "Kommentar", "Umsetzung", "Tiererkennung", "Ohrmarkenbestellung" };
                Assert.All(types, t => Assert.Contains("- " + t + "\n", app.Screen.Replace("\r", "")));

                app.Do("tap Betriebe");
                app.Do("tap Hof Berger");
                app.Do("tap Hof Leitner");
                app.Do("tap OK");
                Assert.Contains("- Brunst (disabled)", app.Screen);
                Assert.Contains("- Ohrmarkenbestellung (disabled)", app.Screen);

                app.Do("tap Betriebe");
                app.Do("tap Hof Leitner");
                app.Do("tap OK");
                Assert.DoesNotContain("(disabled)", app.Screen);

                app.Restart();
                app.WaitFor("== MainActivity");
                app.Do("tap Neu");
                Assert.Contains("- Betriebe | Hof Leitner\n", app.Screen.Replace("\r", ""));
            }
        }

        [Fact]
        public void Job6_BrunstIsRefusedWithoutAnimalThenSentListedAsSentAndPublishedAsItsRecord()
        {
            using (var app = new AppSession())
            {
                app.Do("tap Neu");
                app.Do("tap Brunst");
                app.Do("tap Senden");
                Assert.Contains("[dialog] Fehler – Kein Tier gewählt", app.Screen);
                app.Do("tap OK");
                app.Do("tap Tier");
                app.Do("tap 110");
                app.Do("tap Senden");
                Assert.Contains("== MainActivity: Dokumentationen", app.Screen);
                app.Do("tap Letzte Buchungen");
                app.WaitFor("[image nachricht_versandt] | Brunst | Kuh: 110");

                var sent = ManagementBase.FinishedDocumentations.Instance.Single();
                Assert.Equal("TierBrDokumentation", sent.ContentType);
                Assert.Contains("\"TierId\":7", sent.Content);
                Assert.True(sent.IsPublished);
            }
        }

        [Fact]
        public void Job4And6_PairedABrunstSentWhileTheDispatcherIsDownOutlastsARestartAndArrivesOnceAndPullToRefreshGivesItsMessage()
        {
            using (var dispatcher = new TestDispatcher())
            {
                var server = dispatcher.Server;
                using (var app = new AppSession(demo: false))
                {
                    app.Pair(server.Tan);
                    app.WaitFor("== MainActivity: Dokumentationen");
                    // The message: "Keine neuen Stammdaten vorhanden", or "Neue Stammdaten wurden geladen" when the
                    // pairing's master data is still queued.
                    var refreshed = app.Do("refresh");
                    if (!refreshed.Contains("[toast]"))
                        refreshed = app.WaitFor("[toast]");
                    Assert.Matches(@"\[toast\] (Keine neuen Stammdaten vorhanden|Neue Stammdaten wurden geladen)", refreshed);

                    server.Stop();
                    SendBrunst(app);
                    app.WaitFor("[image nachricht_versenden] | Brunst | Kuh: 110");
                    app.Restart(dispatcher.Restart);
                    app.Do("tap Letzte Buchungen");
                    app.WaitFor("[image nachricht_versandt] | Brunst | Kuh: 110");
                    Assert.Empty(server.Uploads);
                    var upload = dispatcher.Server.Uploads.Single();
                    Assert.Equal("TierBrDokumentation", upload.ContentId);
                    Assert.Contains("\"TierId\":7", upload.Content);
                    Assert.Equal(new[] { server.DesktopId }, upload.ReceiverIds);
                }
            }
        }

        [Fact]
        public void Job7_DraftStaysOverARestartReopensWithItsFieldsAndIsDiscarded()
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
                app.Do("back");
                Assert.Contains("- Kommentar | Kuh: 140", app.Screen);

                app.Restart();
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
        public void Job8_ShareAsksForStorageThenWritesTheImageAndStartsTheChooser()
        {
            using (var app = new AppSession())
            {
                SendBrunst(app);
                app.WaitFor("nachricht_versandt");
                app.Do("tap Brunst");
                Assert.Contains("Teilen", app.Screen);

                app.Do("tap Teilen");
                Assert.Contains("[permission request] " + Storage + " (denied)", app.Screen);
                Assert.DoesNotContain("[intent]", app.Screen);

                app.Do("grant " + Storage);
                var screens = app.Do("tap Teilen") + app.Do("wait 2");
                Assert.Contains("[intent] android.intent.action.CHOOSER → android.intent.action.SEND application/image content://", screens);
                Assert.Contains("/Finished_Documentation.png", screens);
                Assert.True(File.Exists(Path.Combine(app.DataDir, "external", "Finished_Documentation.png")));
            }
        }
    }
}
