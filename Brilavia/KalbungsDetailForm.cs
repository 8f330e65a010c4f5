/*
 * Builds a read-only page for one calving record from a TierKa, adding one label row per filled
 * field and then one section per attached list. Code fields are turned into text through
 * TierDetailForm.GetCodeText, and the two private helpers leave out a row when there is no text or
 * no value. Each list section, with its headline, appears only when its list is non-null and
 * non-empty.
 */
using ManagementBase;
using ManagementBase.Data;


namespace Brilavia
{
    using AppCore.InputForm;
    using Data;

    /// <summary>
    /// Read-only view of a calving, titled by its number, with the date as a long summary; its
    /// heats, inseminations, pregnancy checks and calves follow.
    /// </summary>
    public class KalbungsDetailForm : Form
    {
        /// <summary>
        /// The title joins the number with the suffix, so a KaNr of 3 gives "3. Kalbung".
        /// </summary>
        public KalbungsDetailForm(TierKa ka) : base(ka.KaNr + ". Kalbung")
        {
            LongSummary = true;
            Summary = TierDetailForm.DateString(ka.KaDatum);
            Add(new LabelItem("Datum", Summary));
            AddCode("Verlauf", Bez.Gruppen.GeburtsVerlauf, ka.Id_Bez_Verlauf);
            AddCode("Verbleib", Bez.Gruppen.KalbVerbleib, ka.Id_Bez_Verbleib);
            AddCode("Geburtstyp", Bez.Gruppen.Geburtstyp, ka.Id_Bez_Gslc);
            AddValue("Kälber lebend", ka.AzLeb);
            AddValue("Kälber tot", ka.AzTot);
            AddValue("Zwischenkalbezeit (Tage)", ka.ZwischenkalbeZeitTg);
            AddValue("Rastzeit (Tage)", ka.RastZeitTg);
            AddValue("Güstzeit (Tage)", ka.GuestZeitTg);
            if (ka.TroDatum != null) Add(new LabelItem("Trockenstellung", TierDetailForm.DateString(ka.TroDatum)));

            if (ka.Brunstdaten != null && ka.Brunstdaten.Count > 0)
            {
                AddHeadline("Brunst");
                // Heats get no spacing between them, one row each labelled by number: a BrNr of 2
                // gives "2. Brunst".
                foreach (var br in ka.Brunstdaten)
                    Add(new LabelItem(br.BrNr + ". Brunst", TierDetailForm.DateString(br.BrDatum)));
            }
            if (ka.Besamungen != null && ka.Besamungen.Count > 0)
            {
                AddHeadline("Besamungen");
                foreach (var bs in ka.Besamungen)
                {
                    // Spacing is added before every insemination, including the first one right
                    // after the headline.
                    AddSpacing();
                    Add(new LabelItem(bs.BsNr + ". Besamung", TierDetailForm.DateString(bs.BsDatum)));
                    // The bull is matched by Ident.Id_Tier against Id_Bulle; with no match the row
                    // is skipped, and Rufkennz is shown only when Name is null.
                    var bulle = DataRetriever.GetBullen().Find(b => b.Ident.Id_Tier == bs.Id_Bulle);
                    if (bulle != null) Add(new LabelItem("Bulle", bulle.Ident.Name ?? bulle.Ident.Rufkennz));
                    AddCode("Besamungscode", Bez.Gruppen.BesamungsCode, bs.Id_Bez_BsCode);
                    AddCode("Techniker", "TECH", bs.Id_Bez_Tech);
                }
            }
            if (ka.Traechtigkeitsuntersuchungen != null && ka.Traechtigkeitsuntersuchungen.Count > 0)
            {
                AddHeadline("Trächtigkeitsuntersuchungen");
                foreach (var tu in ka.Traechtigkeitsuntersuchungen)
                {
                    AddSpacing();
                    Add(new LabelItem("Datum", TierDetailForm.DateString(tu.Datum)));
                    AddCode("Ergebnis", "TU", tu.Id_Bez_TuErg);
                    AddValue("Trächtigkeitswoche", tu.TuWoche);
                    // A false Verkalbt adds no row; only true shows "ja".
                    if (tu.Verkalbt) Add(new LabelItem("Verkalbt", "ja"));
                }
            }
            if (ka.Kaelber != null && ka.Kaelber.Count > 0)
            {
                AddHeadline("Kälber");
                foreach (var kalb in ka.Kaelber)
                {
                    AddSpacing();
                    Add(new LabelItem("Ohrmarke", kalb.Ohrmarke));
                    AddCode("Geschlecht", "GSL", kalb.Id_Bez_Gsl);
                    AddCode("Mehrling", Bez.Gruppen.Mehrling, kalb.Id_Bez_Mehrling);
                    if (kalb.TotGeb) Add(new LabelItem("Totgeburt", "ja"));
                    // The weight has one decimal, so 41 shows "41.0 kg".
                    if (kalb.GebGew != null) Add(new LabelItem("Geburtsgewicht", kalb.GebGew.Value.ToString("F1") + " kg"));
                }
            }
        }

        /// <summary>
        /// A row is added only when GetCodeText returns text; a null result hides the label too.
        /// </summary>
        void AddCode(string name, string gruppe, int? id)
        {
            var text = TierDetailForm.GetCodeText(gruppe, id);
            if (text != null) Add(new LabelItem(name, text));
        }

        /// <summary>
        /// Only null is skipped, so a zero still shows as "0".
        /// </summary>
        void AddValue(string name, int? value)
        {
            if (value != null) Add(new LabelItem(name, value.ToString()));
        }
    }
}
