/*
 * Runs the herd card and the settings through a new AppSession in each test, in demo mode or
 * paired through a TestDispatcher. Tests change a choice, restart on the same data folder and read
 * the screen again, so whatever is still there was stored. The sort and group settings are static
 * fields of DataRetriever shared by the whole process, so the test that changes them restores them
 * in finally. The paired test also reaches the test tools, which demo mode hides.
 */
using System;
using System.IO;
using Dispatcher;
using Xunit;

namespace App.Tests.Jobs
{
    /// <summary>The herd (Tierkartei) and the settings, run through the host as a person would.</summary>
    [Collection("SharedApp")]
    public class HerdAndSettingsJobsTests
    {
        [Fact]
        public void HerdFilterIsKeptAcrossRestartsAndTheListPassesItAndNarrowsBySearch()
        {
            using (var app = new AppSession())
            {
                app.Do("home");
                // From the home screen this icon opens the herd filter.
                app.Do("tap {icon_brilavia}");
                app.Do("tap Betriebe");
                app.Do("tap Hof Leitner");
                // Deselects the second farm, leaving only the first one chosen.
                app.Do("tap OK");
                app.Do("tap Kalb");
                app.Do("tap tragend");
                // The tragend stage counts only from 200 days on.
                app.Do("enter Tage von = 200");
                app.Do("back");
                app.Do("tap besamt");
                // Removes the besamt stage from the filter altogether, so it is not listed after
                // the restart.
                app.Do("tap Entfernen");

                // A restart on the same folder shows whether the filter was stored.
                app.Restart();
                app.WaitFor("== MainActivity");
                app.Do("home");
                app.Do("tap {icon_brilavia}");
                Assert.Contains("- Betriebe | Hof Berger\n", app.Screen);
                Assert.Contains("- Kalb\n", app.Screen);
                Assert.Contains("- tragend | von 200 Tage", app.Screen);
                Assert.DoesNotContain("besamt", app.Screen);

                // Hof Leitner (105, 110), calves (151, 162), besamt (140) and tragend under 200 days (12) are left out;
                // 27 is tragend 256 days, 31 frischabgekalbt.
                app.Do("tap Suche");
                Assert.Contains("- 27 | K tragend 256, trocken 34, FG TS", app.Screen);
                Assert.Contains("- 31 | K frischabgekalbt 5, FG NL", app.Screen);
                foreach (var left in new[] { "- 12 |", "- 105 |", "- 110 |", "- 140 |", "- 151 |", "- 162 |" })
                    Assert.DoesNotContain(left, app.Screen);

                // The search text keeps only rows whose text contains "frisch".
                app.Do("enter search = frisch");
                Assert.DoesNotContain("- 27 |", app.Screen);
                app.Do("tap 31");
                Assert.Contains("- Tiername | Cilli", app.Screen);
            }
        }

        [Fact]
        public void AnimalDetailOpensParentsCalvingsTreatmentsAndTheMilkRecordingChartAndTable()
        {
            using (var app = new AppSession())
            {
                app.Do("home");
                app.Do("tap {icon_brilavia}");
                app.Do("tap Suche");
                app.Do("tap 12");
                Assert.Contains("- Tiername | Berta", app.Screen);
                Assert.Contains("- Mutter | Alma", app.Screen);
                // Numbers on the detail page are shown with a decimal comma.
                Assert.Contains("- Erstkalbealter | 24,38", app.Screen);

                // Opens the sire's page. Back returns to the animal.
                app.Do("tap Vater");
                Assert.Contains("- Vatername | Waldo\n- Muttername | Rosa", app.Screen);
                app.Do("back");

                app.Do("tap 3. Kalbung");
                Assert.Contains("- Zwischenkalbezeit (Tage) | 360\n- Güstzeit (Tage) | 83", app.Screen);
                Assert.Contains("- Bulle | Hubertus", app.Screen);
                Assert.Contains("- Ohrmarke | AT447120151", app.Screen);
                app.Do("back");

                // A treatment is opened by its date.
                app.Do("tap 15.04.2026");
                Assert.Contains("- Art der Erkrankung | Mastitis", app.Screen);
                Assert.Contains("- Dosis | 25,00 ml\n- Verabreichungsart | subkutan", app.Screen);
                app.Do("back");

                // The last calving's recordings, newest row first, with the chart's scripts from the assets.
                app.Do("tap 24.11.2026");
                Assert.Contains("== MainActivity: Milchleistungskontrolle", app.Screen);
                // The web view lists both chart scripts it loaded.
                Assert.Contains("- [web] [script highcharts.js] [script exporting.js]\n", app.Screen);
                // "\s+" between the columns accepts any spacing in the table row.
                Assert.Matches(@"24\.11\.26\s+27,1\s+4,31\s+3,61\s+150\s+21\s+13\.10\.26", app.Screen);
                app.Do("back");
                // The two backs leave the recording and the animal page, returning to the list
                // where 31 can be tapped.
                app.Do("back");

                // Cilli's last calving has no recording yet: the one before it is shown.
                app.Do("tap 31");
                Assert.Contains("- 04.08.2026 | Menge: 21,2 kg", app.Screen);
                app.Do("back");

                // Master data without a medicine list shows the treatment without the medicine's unit.
                var data = (global::Brilavia.Data.ManagementData)global::ManagementBase.DataRetriever.ManagementData;
                // Clears the medicine list on the master data the app has loaded.
                data.Medikamente = null;
                app.Do("tap 12");
                // The dose is printed with no unit after it.
                Assert.Contains("- Dosis | 25,00\n", app.Do("tap 15.04.2026"));
            }
        }

        [Fact]
        public void SortAndGroupSettingsApplyToTheHerdListAndTheAboutPagesOpen()
        {
            using (var app = new AppSession())
            {
                try
                {
                    app.Do("home");
                    app.Do("tap {icon_einstellungen}");
                    app.Do("tap Tierkartei");
                    app.Do("tap Nach Namen");
                    app.Do("tap Reihenfolge");
                    app.Do("tap absteigend");
                    app.Do("tap Gruppe");
                    app.Do("tap Haltungsgruppe");
                    // The summaries show sort by name, descending, grouped by Haltungsgruppe.
                    Assert.Contains("- Tierkartei | Nach Namen\n- Reihenfolge | absteigend\n- Gruppe | Haltungsgruppe", app.Screen);
                    app.Do("home");
                    app.Do("tap {icon_brilavia}");
                    app.Do("tap Suche");
                    // Names now lead the rows in descending order, with the group shown as "HG"
                    // and its code.
                    Assert.Contains("== MainActivity: Tiere\n- Moritz | 162 KA 75, HG KI\n- Gerti | 110 K besamt 16, HG LS", app.Screen);
                    Assert.Contains("- Berta | 12 K tragend 120, HG LS\n- Bella | 27", app.Screen);

                    app.Do("home");
                    app.Do("tap {icon_einstellungen}");
                    Assert.Contains("- Version | 1.0.0", app.Screen);
                    // The crash entry is hidden in demo mode. The paired test below can tap it.
                    Assert.DoesNotContain("Crash auslösen", app.Screen);
                    app.Do("tap Impressum");
                    Assert.Contains("Musterfirma Agrarsoftware GmbH", app.Screen);
                    app.Do("back");
                    app.Do("tap Nutzungsbedingungen");
                    Assert.Contains("[web] Nutzungsbedingungen für die App Rind", app.Screen);
                    app.Do("back");
                    app.Do("tap Datenschutzerklärung");
                    Assert.Contains("[web] Datenschutzerklärung für die App Rind", app.Screen);
                }
                finally
                {
                    // The settings live in static fields for the whole process: put them back for the other tests.
                    global::Brilavia.DataRetriever.RindSortierung = global::Brilavia.DataRetriever.RindSortOption.ByRufkennzeichen;
                    // Each of the three changed settings is reset, including the group choice.
                    global::Brilavia.DataRetriever.RindSortDesc = false;
                    global::Brilavia.DataRetriever.RinderGruppe = global::Brilavia.DataRetriever.RinderGruppen.Futtergruppe;
                }
            }
        }

        [Fact]
        public void CrashReportConsentIsKeptAndEndingDemoModeClearsTheDataAndReturnsToPairing()
        {
            using (var app = new AppSession())
            {
                app.Do("home");
                app.Do("tap {icon_einstellungen}");
                app.Do("tap Demo-Modus");
                Assert.Contains("- Fehlerberichte senden | [x]", app.Screen);
                // Crash reports are on at first, and tapping the box turns them off.
                app.Do("tap [x]");

                app.Restart();
                app.WaitFor("== MainActivity");
                app.Do("home");
                app.Do("tap {icon_einstellungen}");
                app.Do("tap Demo-Modus");
                // After the restart the box is still off, so the consent was stored.
                Assert.Contains("- Fehlerberichte senden | [ ]", app.Screen);

                app.Do("tap Demo-Modus beenden");
                app.WaitFor("== KopplungsActivity");
                Assert.Contains("[Demo starten]", app.Screen);
                // Ending demo mode deletes the master data file and returns to pairing.
                Assert.False(File.Exists(Path.Combine(app.DataDir, "files", "ManagementData.json")));
                app.Restart();
                // With the data gone, a restart also lands on pairing.
                app.WaitFor("== KopplungsActivity");
            }
        }

        [Fact]
        public void PairedThroughTheTestDispatcherTheUserIsATestUserAndUnpairingAsksFirst()
        {
            using (var dispatcher = new TestDispatcher())
            {
                using (var app = new AppSession(demo: false))
                {
                    app.Pair(dispatcher.Server.Tan);
                    app.WaitFor("== MainActivity");
                    app.Do("home");
                    app.Do("tap {icon_einstellungen}");
                    // A paired app shows when its data was last updated.
                    Assert.Contains("- Zuletzt aktualisiert am | ", app.Screen);

                    app.Do("tap Notification anzeigen");
                    Assert.Contains("Test Notification", app.Screen);
                    app.Do("tap Warnings auslösen");
                    // The manual warning is written to the report's log history.
                    Assert.Contains("Warning : Dies ist eine manuell ausgelöste Warning", (string)global::AppCore.Report.LogInfoHistory);
                    // The crash command throws NullReferenceException out through Execute.
                    Assert.Throws<NullReferenceException>(() => app.Do("tap Crash auslösen"));

                    app.Do("tap Zuletzt aktualisiert am");
                    app.Do("tap Zurücksetzen");
                    Assert.Contains("[dialog] Frage – Soll die Kopplung beendet werden?", app.Screen);
                    // "Nein" keeps the pairing and stays on its page.
                    app.Do("tap Nein");
                    Assert.Contains("== MainActivity: Kopplung", app.Screen);
                    app.Do("tap Zurücksetzen");
                    app.Do("tap Ja");
                    app.WaitFor("== KopplungsActivity");
                    // "Ja" ends the pairing, which goes back to the pairing screen and deletes the
                    // master data file.
                    Assert.False(File.Exists(Path.Combine(app.DataDir, "files", "ManagementData.json")));
                }
            }
        }
    }
}
