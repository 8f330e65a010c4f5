/*
 * Runs each documentation form through the demo app with the host's text commands. Every row of
 * Forms names the form and gives: the commands before sending, the expected refusal message, the
 * remaining commands, the lines the reopened draft must show, and fragments of the sent record.
 * Run splits a command string at ";" and passes each piece to the AppSession from the DemoApp
 * class fixture. All tests of the class share one app, so each row must end back on the overview,
 * either by sending or by discarding. A separate test follows the ear-tag numbers proposed for
 * calves through a calving and into the next one.
 */
using System.Linq;
using App.Tests.Jobs;
using ManagementBase;
using Xunit;

namespace App.Tests.Brilavia
{
    /// <summary>
    /// Each documentation form as a person uses it: Neu → form; fill in all but a required field → "Senden" gives the
    /// code's message; the rest filled in, left (back) → the draft reopens with its fields; "Senden" → the record.
    /// Rows: form, commands before, message, commands after, lines of the reopened draft, fragments of the record.
    /// </summary>
    [Collection("SharedApp")]
    public class DocumentationFormTests : IClassFixture<DemoApp>
    {
        /// <summary>
        /// Command fragments that rows join with ";" into their command strings.
        /// </summary>
        const string Day = "tap Datum;date 01.12.2026";
        const string Cow12 = "tap Tier;tap 12";
        /// <summary>
        /// Taken from the class fixture, so state left behind by one test is seen by the next.
        /// </summary>
        readonly AppSession app;

        public DocumentationFormTests(DemoApp demo) { app = demo.Session; }

        /// <summary>
        /// A row whose message and before-commands are null has no refusal step. The record's first
        /// ";" part is the content type and the rest are fragments of its serialized content.
        /// "{today}" is filled in later because that form is given no date command. Dated rows
        /// match only up to the "T" of the date-time, so the time of day does not matter.
        /// </summary>
        public static TheoryData<string, string, string, string, string, string> Forms => new()
        {
            { "Brunst", "", "Kein Tier gewählt", Cow12 + ";tap Techniker;tap Dr. Huber;tap Kommentar;tap Tier unruhig",
              "- Tier | 12;- Techniker | Dr. Huber;- Kommentar | Tier unruhig",
              "TierBrDokumentation;\"TierId\":1;\"Id_Bez_Tech\":101;\"Id_Bez_Kom\":111;\"BrDatum\":\"{today}" },
            { "Besamung", Day + ";" + Cow12, "Kein Bulle gewählt", "tap Bulle;tap ZAUBER;tap Besamungscode;tap Erstbesamung",
              "- Datum | 01.12.2026;- Bulle | ZAUBER;- Besamungscode | Erstbesamung",
              "TierBsDokumentation;\"BsDatum\":\"2026-12-01T;\"Id_Bulle\":902;\"Id_Bez_BsCode\":161" },
            { "Trächtigkeitsuntersuchung", Day + ";" + Cow12 + ";enter Trächtigkeitswoche = 6", "Kein Ergebnis gewählt", "tap Verkalbt",
              "- Trächtigkeitswoche | [_6_];- Verkalbt | {checkbox_box_checked}",
              "TierTuDokumentation;\"TuDatum\":\"2026-12-01T;\"Id_Bez_TuErg\":0;\"Verkalbt\":true;\"TrWoche\":6" },
            { "Trockenstellung", null, null, Day + ";tap Tier;tap 27;tap Behandlung;tap Trockenstellen",
              "- Tier | 27;- Behandlung | Trockenstellen",
              "TierTroDokumentation;\"TierId\":2;\"TroDatum\":\"2026-12-01T;\"Id_Bez_Beh\":182" },
            { "Kalbung", Day + ";tap Tier;tap 31;tap Verbleib des Kalbs;tap im Betrieb", "Kein Verlauf gewählt", "tap Verlauf;tap leicht",
              "- Verlauf | leicht;- Kalb | AT447120302",
              "TierKaDokumentation;\"KaDatum\":\"2026-12-01T;\"Id_Bez_Kalb_Verbleib\":211;\"Id_Bez_Verlauf\":221;\"Kaelber\":[{\"Ohrmarke\":\"AT447120302\",\"Id_Bez_Gsl\":151" },
            { "Absetzen", Day + ";tap Tier;tap 31", "Keine Ohrmarkennummer für Kalb angegeben", "enter Ohrmarkennummer Kalb = AT447120999",
              "- Ohrmarkennummer Kalb | [_AT447120999_]",
              "TierAbsetzDokumentation;\"AbsetzDatum\":\"2026-12-01T;\"KalbOM\":\"AT447120999\"" },
            { "Zugang", Day + ";enter Ohrmarkennummer = AT1;tap Art;tap Zukauf;tap Rasse;tap Fleckvieh", "Kein Geschlecht angegeben",
              "tap Geschlecht;tap weiblich;tap Lieferant;tap Viehhandel Maier",
              "- Betrieb | Hof Berger;- Rasse | Fleckvieh;- Geschlecht | weiblich",
              "TierZugangDokumentation;\"TierId\":0;\"BetriebsId\":1;\"ZugDatum\":\"2026-12-01T;\"Ohrmarke\":\"AT1\";\"Id_Bez_ZugArt\":231;\"Id_Lieferant\":1;\"Id_Bez_Rasse\":1;\"Id_Bez_Gsl\":152" },
            { "Abgang", Day + ";tap Tier;tap 105;tap Art;tap Verkauf", "Kein Abnehmer gewählt",
              "tap Abnehmer;tap Viehhandel Maier;tap Gund;tap Eutererkrankung;enter Gewicht = 612.5",
              "- Tier | 105;- Art | Verkauf;- Gund | Eutererkrankung;- Gewicht | [_612,5_]",
              "TierAbgangDokumentation;\"AbgDatum\":\"2026-12-01T;\"Id_Bez_AbgArt\":241;\"Id_Abnehmer\":1;\"Id_Bez_Grund\":252;\"Gewicht\":612.5" },
            { "Behandlung", Cow12 + ";tap Techniker;tap Dr. Huber;tap Behandlung;tap Mastitis;tap Medikament;tap Cefalexin Euterinjektor;"
              + "tap Verabreichung;tap intrazisternal;enter Belegnummer = B7;enter Charge = C1", "Keine Dosis angegeben",
              "enter Dosis = 2.5;tap Lokalisation VL;enter Wartezeit Milch (Tage) = 5",
              "- Medikament | Cefalexin Euterinjektor;- Dosis | [_2,5_];- Wartezeit Milch (Tage) | [_5_]",
              "TierMedDokumentation;\"Id_Bez_Tech\":101;\"Id_Bez_Beh\":181;\"Id_Bez_Med\":191;\"Id_Bez_VerabForm\":202;\"BelegNr\":\"B7\";\"Charge\":\"C1\";\"Lok_vl\":true;\"Lok_vr\":false;\"Dosis\":2.5;\"StopTgMilch\":5" },
            { "Gewichtserfassung", Day + ";" + Cow12, "Keine Masse angegeben", "enter Masse (kg) = 650;enter Bonitur = 3.5",
              "- Masse (kg) | [_650_];- Bonitur | [_3,5_]",
              "TierGewDokumentation;\"WiegeDatum\":\"2026-12-01T;\"Massekg\":650.0;\"Bonitur\":3.5" },
            { "Kommentar", Day + ";" + Cow12 + ";tap Aktion;tap Klauenpflege;tap Techniker;tap Dr. Huber", "Kein Kommentar gewählt",
              "tap Kommentar;tap Nachkontrolle nötig",
              "- Datum | 01.12.2026;- Aktion | Klauenpflege;- Techniker | Dr. Huber;- Kommentar | Nachkontrolle nötig",
              "TierKomDokumentation;\"Zeitpunkt\":\"2026-12-01T;\"KomDatum\":\"2026-12-01T;\"Id_Bez_Kom\":112;\"Id_Bez_Aktion\":122;\"Id_Bez_Tech\":101" },
            { "Umsetzung", null, null, Day + ";" + Cow12 + ";tap Haltungsgruppe;tap Abkalbebox;tap Betrieb;tap Hof Leitner",
              "- Futtergruppe | Hochleistung;- Haltungsgruppe | Abkalbebox;- Betrieb | Hof Leitner",
              "TierUmsetzDokumentation;\"Umsetz_Datum\":\"2026-12-01T;\"Umsetz_Id_Bez_Fg\":281;\"Umsetz_Id_Bez_Hg\":292;\"Umsetz_Id_Betrieb\":2" },
            { "Tiererkennung", Day + ";" + Cow12, "Kein Sender", "enter Sender = 982000555",
              "- Datum | 01.12.2026;- Sender | [_982000555_];- Kopplung | Melkroboter",
              "TierSenderDokumentation;\"Zeitpunkt\":\"2026-12-01T;\"Sender\":\"982000555\";\"Id_Bez_ProzessComputer\":301" },
            { "Ohrmarkenbestellung", Cow12 + ";tap Anzahl;tap zwei Ohrmarken", "Kein Grund", "tap Grund;tap Verlust",
              "- Anzahl | zwei Ohrmarken;- Grund | Verlust",
              "TierOMBestellungDokumentation;\"Anzahl\":2;\"Id_Bez_BestellGrund\":311" },
        };

        void Run(string commands)
        {
            // A null command string is treated as empty, and RemoveEmptyEntries drops the empty
            // piece, so nothing runs.
            foreach (var command in (commands ?? "").Split(';', System.StringSplitOptions.RemoveEmptyEntries))
                app.Do(command);
        }

        [Theory]
        [MemberData(nameof(Forms))]
        public void FormRefusesAMissingFieldKeepsItsDraftAndSendsItsRecord(string form, string before, string message, string after,
            string reopened, string record)
        {
            // Waits because the previous row's send may still be returning to the overview.
            app.WaitFor("== MainActivity: Dokumentationen");
            app.Do("tap Neu");
            app.Do("tap " + form);
            Assert.Contains("== MainActivity: " + form, app.Screen);
            Run(before);
            if (message != null)
            {
                // Only rows with a message try to send before the form is complete.
                app.Do("tap Senden");
                Assert.Contains("[dialog] Fehler – " + message, app.Screen);
                // The error dialog must be closed before further commands reach the form.
                app.Do("tap OK");
            }
            Run(after);

            // Leaving with back keeps the form as a draft, listed on the overview as "- form |".
            app.Do("back");
            Assert.Contains("- " + form + " |", app.Screen);
            app.Do("tap " + form);
            // Each ";"-separated line is looked for anywhere on the screen, so their order is not
            // checked.
            foreach (var line in reopened.Split(';'))
                Assert.Contains(line, app.Screen);

            app.Do("tap Senden");
            Assert.Contains("== MainActivity: Dokumentationen", app.Screen);
            // After sending, the draft entry is gone from the overview.
            Assert.DoesNotContain("- " + form + " |", app.Screen);
            // For example "{today}" becomes today's date written as yyyy-MM-dd, followed by the
            // quote the fragment already ends with.
            var parts = record.Replace("{today}", System.DateTime.Today.ToString("yyyy-MM-dd")).Split(';');
            // Last picks the newest record of this type, because earlier rows or tests may have
            // sent the same type.
            var sent = FinishedDocumentations.Instance.Last(f => f.ContentType == parts[0]);
            foreach (var part in parts.Skip(1))
                Assert.Contains(part, sent.Content);
        }

        /// <summary>
        /// Keeps the "- Kalb | " lines and cuts off those 9 characters, leaving each calf's ear-tag
        /// number.
        /// </summary>
        string[] Calves() => app.Screen.Split('\n').Where(l => l.StartsWith("- Kalb | ")).Select(l => l.Substring(9)).ToArray();

        [Fact]
        public void KalbungProposesNumbersPerSexAndChecksEachCalf()
        {
            app.WaitFor("== MainActivity: Dokumentationen");
            // Adding a calf makes a second calf row. Both start out with numbers proposed for the
            // same sex.
            Run("tap Neu;tap Kalbung;tap Tier;tap 31;tap Verbleib des Kalbs;tap im Betrieb;tap Verlauf;tap leicht;tap Kalb hinzufügen");
            var male = Calves();
            // The second proposal is the number that follows the first one.
            Assert.Equal(global::Brilavia.OhrmarkenStore.NextNumber(male[0]), male[1]);
            Run("tap " + male[1] + ";tap Geschlecht;tap weiblich");
            // The first "[_…_]" field on the screen is the calf's ear-tag input. After the change
            // of sex it holds a number with a different prefix.
            var female = app.Screen.Split("[_")[1].Split("_]")[0];
            Assert.StartsWith("AT4471204", female);
            // The emptied number makes sending fail, and the message names the second calf.
            Run("enter Ohrmarkennummer = ;back;tap Senden");
            Assert.Contains("[dialog] Fehler – 2. Kalb: Keine Ohrmarkennummer eingegeben", app.Screen);
            // Once the calf is a stillbirth, it can be sent with an empty number, as the record's
            // second calf shows.
            Run("tap OK;tap weiblich;tap Totgeburt;back;tap Senden");
            var sent = FinishedDocumentations.Instance.Last(f => f.ContentType == "TierKaDokumentation").Content;
            Assert.Contains("\"Kaelber\":[{\"Ohrmarke\":\"" + male[0] + "\",\"Id_Bez_Gsl\":151,\"TotGeb\":false", sent);
            Assert.Contains("{\"Ohrmarke\":\"\",\"Id_Bez_Gsl\":152,\"TotGeb\":true", sent);

            // The second male number was given back with the change of sex; the next calving goes on after the first.
            Run("tap Neu;tap Kalbung");
            // The first number was used by the sent calving. Only the returned number is proposed
            // again.
            Assert.Equal(new[] { male[1] }, Calves());
            // Discards the new draft so the shared app is back on the overview.
            Run("tap Buchung verwerfen");
        }
    }
}
