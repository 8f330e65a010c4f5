/*
 * Checks the herd list's stage filter and sort, the work plans in the animal selection, and the
 * ear-tag numbering, all on the demo data shared through DemoApp. List builds a TierListe on the
 * emulator with the given stage intervals and two fixed id lists. It returns each ActionItem as
 * "name | summary". Code looks up one codeset by group and id, and Days turns a date into a number
 * of days before today. Settings the tests change are static, so they are put back in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;
using AppCore.InputForm;
using Brilavia.Data;
using Xunit;
using Retriever = Brilavia.DataRetriever;
using Store = Brilavia.OhrmarkenStore;
using TierListe = Brilavia.TierListeForm;

namespace App.Tests.Brilavia
{
    /// <summary>The herd list's filter and sort, the work plans of the animal selection and the ear-tag numbers,
    /// on the demo master data.</summary>
    [Collection("SharedApp")]
    public class HerdAndEarTagTests : IClassFixture<DemoApp>
    {
        readonly Jobs.AppSession app;

        public HerdAndEarTagTests(DemoApp demo) { app = demo.Session; }

        static BezCodeset Code(string group, int id) => Retriever.GetBezeichnerCodesets(group).Single(c => c.Id_Bez == id);
        /// <summary>
        /// Whole days from the date to today. A date after today gives a negative count.
        /// </summary>
        static int Days(string date) => (DateTime.Today - DateTime.Parse(date)).Days;

        /// <summary>
        /// Emulator.Run builds the form and hands back its items, and only ActionItems are kept as
        /// rows.
        /// </summary>
        static string[] List(params TierListe.StadiumInterval[] stages) => Emulator.Run(() =>
            new TierListe(stages.ToList(), new List<int> { 131, 133 }, new List<int> { 1 }))
            .OfType<ActionItem>().Select(a => a.Name + " | " + a.Summary).ToArray();

        [Fact]
        public void AnimalListKeepsTheChosenFarmsSpeciesAndStagesWithinTheirDays()
        {
            // Berta (12) tragend up to this day; Bella (27) tragend longer, but trocken from the day of her second
            // stage; the calf Frieda (151) without a stage; Cilli (31) frischabgekalbt, Erna (140) a heifer and
            // all of farm 2 (105, 110, 162) stay out.
            var rows = List(
                new TierListe.StadiumInterval { Code = Code("STATUS", 143), Bis = Days("2026-08-16") },
                new TierListe.StadiumInterval { Code = Code("STATUS", 144), Von = Days("2026-11-10") },
                new TierListe.StadiumInterval { Code = new BezCodeset { Id_Bez = 0 } });
            // The expected summaries are built with Days from the same dates as the intervals, so
            // the texts follow whatever day the test runs on.
            Assert.Equal(new[] { "12 | K tragend " + Days("2026-08-16") + ", FG HL", "151 | KA " + Days("2026-03-28"),
                "27 | K tragend " + Days("2026-04-02") + ", trocken " + Days("2026-11-10") + ", FG TS" }, rows);

            // Moving each bound one day past the animals' days drops 12 and 27. 151 still passes
            // through the interval with the empty code.
            Assert.Equal(new[] { "151" }, List(
                new TierListe.StadiumInterval { Code = Code("STATUS", 143), Bis = Days("2026-08-16") - 1 },
                new TierListe.StadiumInterval { Code = Code("STATUS", 144), Von = Days("2026-11-10") + 1 },
                new TierListe.StadiumInterval { Code = new BezCodeset { Id_Bez = 0 } }).Select(r => r.Split(' ')[0]));
        }

        [Fact]
        public void SortByStallnummerDescendingOrdersTheListAndIsKept()
        {
            // One interval for each status id plus one with an empty codeset, so that no animal is
            // dropped for its stage.
            var all = new[] { 141, 142, 143, 144, 145, 0 }.Select(id =>
                new TierListe.StadiumInterval { Code = id == 0 ? new BezCodeset() : Code("STATUS", id) }).ToArray();
            try
            {
                Retriever.RindSortierung = Retriever.RindSortOption.ByStallnummer;
                Retriever.RindSortDesc = true;
                // The first columns descend as text, so "9" comes before "21".
                Assert.Equal(new[] { "9", "4", "21", "2" }, List(all).Select(r => r.Split(' ')[0]));
                // The sort choice is written to the "Preferences" storage group as the enum's
                // name.
                Assert.Equal("ByStallnummer", PerpetualEngine.Storage.SimpleStorage.EditGroup("Preferences").Get("RindSortierung"));
            }
            finally
            {
                Retriever.RindSortDesc = false;
                Retriever.RindSortierung = Retriever.RindSortOption.ByRufkennzeichen;
            }
        }

        [Fact]
        public void WorkPlanNarrowsTheAnimalSelectionKeepsTheNeutralChoiceAndIsRemembered()
        {
            app.Do("tap Neu");
            app.Do("tap Brunst");
            app.Do("tap Tier");
            app.Do("tap Arbeitsplan");
            app.Do("tap Klauenpflege Dezember");
            // The neutral choice is still offered while a work plan narrows the list.
            Assert.Contains("keine Auswahl", app.Screen);
            Assert.Equal(new[] { "12", "27", "105" }, Animals(app.Screen));
            app.Do("back");
            app.Do("tap Buchung verwerfen");

            app.Do("tap Neu");
            app.Do("tap Brunst");
            app.Do("tap Tier");
            // A new form shows the work plan chosen last time.
            Assert.Contains("- Arbeitsplan | Klauenpflege Dezember", app.Screen);
            app.Do("tap Arbeitsplan");
            app.Do("tap alle Tiere");
            // All animals are listed, in text order, so "105" comes before "12".
            Assert.Equal(new[] { "105", "110", "12", "140", "151", "162", "27", "31" }, Animals(app.Screen));
            // The neutral choice is shown once, not once for each plan switch.
            Assert.Single(app.Screen.Split('\n'), l => l.Contains("keine Auswahl"));
            app.Do("back");
            app.Do("tap Buchung verwerfen");
        }

        static string[] Animals(string screen) => screen.Split('\n')
            .Where(l => l.StartsWith("- ") && char.IsDigit(l[2])).Select(l => l.Substring(2, l.IndexOf(' ', 2) - 2)).ToArray();

        [Fact]
        public void EarTagNumbersFollowTheRangesPerSexOrSharedAndTakeNewRanges()
        {
            BezCodeset m = Code("GSL", 151), w = Code("GSL", 152);
            var ranges = Retriever.Einstellungen.Nummernkreis;
            Assert.Equal("AT447120302", Store.Next(m));
            Assert.Equal("AT447120402", Store.Next(w));
            // A number that is given back is the next one handed out.
            Store.GiveBack(m, "AT447120302");
            Assert.Equal("AT447120302", Store.Next(m));
            // A saved calf with a higher number in the same range moves the next number to the one
            // after it.
            Store.Save(new List<TierKaKalbDokumentation> { new TierKaKalbDokumentation { Ohrmarke = "AT447120309", Id_Bez_Gsl = 151 } });
            Assert.Equal("AT447120310", Store.Next(m));

            // New master data brings new ranges, also for a range already in use.
            Store.Set(new ManagementData { ErstelltAm = DateTime.Now, Einstellungen = new Einstellungen {
                Nummernkreis = new Einstellungen.NummernKreis { Om = "DE0999", Om_m = "DE1999", Om_w = "DE2999" } } });
            // The new male range replaces the one in use: its value "DE1999" is followed by
            // "DE2000".
            Assert.Equal("DE2000", Store.Next(m));
            try
            {
                // Without numbering by sex, both sexes draw from the shared range: "DE0999" gives
                // "DE1000", then "DE1001".
                ranges.Om_NachGsl = false;
                Assert.Equal("DE1000", Store.Next(m));
                Assert.Equal("DE1001", Store.Next(w));
            }
            finally { ranges.Om_NachGsl = true; }
        }
    }
}
