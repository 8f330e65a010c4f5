/*
 * Builds a read-only animal record card from a Tier. It first lists master data and parent
 * subforms, then first-insemination and first-calving figures, the last weight and the feed and
 * housing groups. Sections for calvings, the latest milk recording and treatments follow. Code ids
 * are turned into text through DataRetriever lookups, and most labels are added only when the
 * value or its lookup result exists. The static helpers DateString, GetCodeText and
 * GetCodeTextKurz are public and need no instance.
 */
using System;
using AppCore.InputForm;
using System.Linq;
using Brilavia.Data;

namespace Brilavia

{
    public class TierDetailForm : Form
    {

        public TierDetailForm(Brilavia.Data.Tier rind) : base("Tierkartei")
        {
            Brilavia.Data.TierIdent ident = rind.Ident;
            Brilavia.Data.TierAbstammung abst = rind.Abstammung;

            AddHeadline("Stammdaten");
            if (ident.Name != null) Add(new LabelItem("Tiername", ident.Name));
            if (ident.Ohrmarke != null) Add(new LabelItem("Ohrmarke", ident.Ohrmarke));
            if (ident.Nr != null) Add(new LabelItem("Nummer", ident.Nr));
            if (ident.HBNr != null) Add(new LabelItem("Herdbuchnummer", ident.HBNr));
            if (ident.ElectronicId != null) Add(new LabelItem("Sender-Nummer", ident.ElectronicId));
            if (ident.Rufkennz != null) Add(new LabelItem("Rufkennzeichen", ident.Rufkennz));
            if (ident.Id_Betr.HasValue)
            {
                // The firm is looked up by id; an id with no matching firm adds no label.
                var betr = DataRetriever.GetFirms().Find(b => b.Id == ident.Id_Betr);
                if (betr != null) Add(new LabelItem("Betrieb", betr.Name));
            }

            // A parent subform appears when either the name or the ear tag is known. ElternForm
            // always adds a Name row, even when the name is null.
            if (abst.V_Name != null || abst.V_Lom != null)
            {
                Add(new ElternForm("Vater", abst.V_Name, abst.V_Lom, abst.VV_Name, abst.VM_Name));
            }
            if (abst.M_Name != null || abst.M_Lom != null)
            {
                Add(new ElternForm("Mutter", abst.M_Name, abst.M_Lom, abst.MV_Name, abst.MM_Name));
            }
            if (ident.Geb_Datum.HasValue)
            {
                Add(new LabelItem("Geburtsdatum", DateString(ident.Geb_Datum)));
            }
            // Added even without a date; DateString then yields an empty label.
            Add(new LabelItem("Zugangsdatum", DateString(ident.Zug_Datum)));
            // AddCode adds nothing when the id is null or is not found in the "GSL" group.
            AddCode("Geschlecht", "GSL", ident.Id_Bez_Gsl);
            if (ident.Id_Bez_Rasse.HasValue)
            {
                var rasse = DataRetriever.GetRassen().Find(r => r.Id_Ras == ident.Id_Bez_Rasse);
                if (rasse != null) Add(new LabelItem("Rasse", rasse.Term));
            }

            if (ident.Id_Zuechter.HasValue)
            {
                var zuechter = DataRetriever.GetAdressen().Find(a => a.Id == ident.Id_Zuechter);
                if (zuechter != null) Add(new LabelItem("Züchter", zuechter.Name));
            }

            AddCode("Zugangsart", "ZUGART", ident.Id_Bez_Zug_Art);
            // "F2" keeps two decimals, e.g. 1250.5 becomes "1250.50", with the separator of the
            // current culture.
            if (ident.Zug_Preis.HasValue) Add(new LabelItem("Erwerbspreis", ident.Zug_Preis.Value.ToString("F2")));

            // Erstbesamungsalter und -datum
            if (rind.Kalbungen != null && rind.Kalbungen.Count > 0)
            {
                // The first insemination of the first calving in list order is taken as the first
                // insemination. If that record has no date, nothing is shown, even when later
                // records have one.
                TierKa kalbung = rind.Kalbungen[0];
                if (kalbung.Besamungen != null && kalbung.Besamungen.Count > 0)
                {
                    TierBs bsmg = kalbung.Besamungen[0];
                    if (bsmg.BsDatum.HasValue)
                    {
                        if (ident.Geb_Datum.HasValue)
                        {
                            // The day difference is scaled by 0.032854, e.g. 730 days gives
                            // 23.98342, shown as "23.98".
                            Add(new LabelItem("Erstbesamungsalter", ((bsmg.BsDatum.Value - ident.Geb_Datum.Value).Days * 0.032854).ToString("F2")));
                        }
                        Add(new LabelItem("Erstbesamungsdatum", DateString(bsmg.BsDatum)));
                    }
                }
            }

            // Erstkalbealter und -datum
            if (rind.Kalbungen != null)
            {
                // Unlike the insemination block, this skips calvings without a date and uses the
                // first one that has one; break stops after it.
                foreach (TierKa ka in rind.Kalbungen)
                {
                    if (ka.KaDatum.HasValue)
                    {
                        if (ident.Geb_Datum.HasValue)
                        {
                            Add(new LabelItem("Erstkalbealter", ((ka.KaDatum.Value - ident.Geb_Datum.Value).Days * 0.032854).ToString("F2")));
                        }
                        Add(new LabelItem("Erstkalbedatum", DateString(ka.KaDatum)));
                        break;
                    }
                }
            }

            // Letztes Gewicht und letzte Bonitur
            if (rind.Gewichte != null && rind.Gewichte.Count > 0)
            {
                // The last list element is taken as the latest weight. Mass and score are shown
                // independently, each only if present.
                TierGew gew = rind.Gewichte[rind.Gewichte.Count - 1];
                if (gew.Masse.HasValue) Add(new LabelItem("Letztes bekanntes Gewicht", gew.Masse.Value.ToString("F2")));
                if (gew.Bonitur.HasValue) Add(new LabelItem("letzte bekannte Bonitur", gew.Bonitur.Value.ToString("F1")));
            }

            // Id_Bez_Fg is compared with null, which for a nullable int is the same as checking
            // HasValue.
            if (rind.Ident.Id_Bez_Fg != null)
            {
                AddCode("Futtergruppe", "FG", rind.Ident.Id_Bez_Fg);
            }

            if (rind.Ident.Id_Bez_Hg != null)
            {
                AddCode("Haltungsgruppe", "HG", rind.Ident.Id_Bez_Hg);
            }


            if (rind.Kalbungen != null && rind.Kalbungen.Count > 0)
            {
                AddHeadline("Kalbungen");
                // Iterating the reversed sequence lists the calvings in the opposite order from
                // the underlying list, leaving it unchanged.
                foreach (var k in rind.Kalbungen.AsEnumerable().Reverse())
                {
                    Add(new KalbungsDetailForm(k));
                }
            }

            if (rind.MLPKontrollen != null && rind.Kalbungen != null && rind.Kalbungen.Count > 0)
            {
                // Milk recordings are matched to the last calving by Id_Ka. If none match and an
                // earlier calving exists, the second-to-last calving is tried instead.
                var id_ka = rind.Kalbungen.Last().Id_Ka;
                // mlp is a deferred query: Count, Last and the ToList in the tap handler each run
                // the filter again over MLPKontrollen. Because id_ka is captured, reassigning it
                // below also affects this first query.
                var mlp = rind.MLPKontrollen.Where(m => m.Id_Ka == id_ka);
                if (mlp.Count() == 0 && rind.Kalbungen.Count > 1)
                {
                    id_ka = rind.Kalbungen[rind.Kalbungen.Count - 2].Id_Ka;
                    mlp = rind.MLPKontrollen.Where(m => m.Id_Ka == id_ka);
                }
                if (mlp.Count() > 0)
                {
                    AddHeadline("Letzte Milchleistungsprüfung");
                    // The last matching record in list order is the one summarised on the action
                    // item.
                    var m1 = mlp.Last();
                    var summary = "";
                    // Only values that are present are appended, separated by single spaces, e.g.
                    // "Menge: 25.3 kg Fett: 4.1%".
                    if (m1.MilchMenge.HasValue)
                    {
                        summary = "Menge: " + ((double)m1.MilchMenge).ToString("F1") + " kg";
                    }
                    if (m1.FettPro.HasValue)
                    {
                        if (summary.Length > 0)
                        {
                            summary += " ";
                        }
                        summary += "Fett: " + ((double)m1.FettPro).ToString("F1") + "%";
                    }
                    if (m1.EiwPro.HasValue)
                    {
                        if (summary.Length > 0)
                        {
                            summary += " ";
                        }
                        summary += "Eiweiß: " + ((double)m1.EiwPro).ToString("F1") + "%";
                    }
                    if (m1.Zellen.HasValue)
                    {
                        if (summary.Length > 0)
                        {
                            summary += " ";
                        }
                        summary += "Zellzahl: " + m1.Zellen;
                    }
                    ActionItem ai = new ActionItem(DateString(m1.Datum)) { LongSummary = true, Summary = summary };
                    ai.Tapped += () =>
                    {
                        // Opens a form with all recordings of the selected calving, not only the
                        // summarised one.
                        Open(new MlpKontrolleForm(mlp.ToList()));
                    };
                    Add(ai);
                }
            }

            if (rind.Behandlungen != null && rind.Behandlungen.Count > 0)
            {
                AddHeadline("Behandlungen");
                // Treatments are listed reversed, in the same way as calvings.
                foreach (var b in rind.Behandlungen.AsEnumerable().Reverse())
                {
                    Add(new BehandlungDetailForm(b));
                }
            }
        }



        /// <summary>
        /// Returns an empty string for null; otherwise the fixed dd.MM.yyyy pattern is used.
        /// </summary>
        public static string DateString(DateTime? dt)
        {
            if (!dt.HasValue) return "";
            return dt.Value.ToString("dd.MM.yyyy");
        }
        /// <summary>
        /// Returns the Lang text of the code in the group whose Id_Bez equals id, or null when id
        /// is null or no code matches. GetCodeTextKurz works the same way but returns Kurz.
        /// </summary>
        public static string GetCodeText(string gruppe, int? id)
        {
            if (id.HasValue)
            {
                var code = DataRetriever.GetBezeichnerCodesets(gruppe).Find(cs => cs.Id_Bez == id);
                if (code != null) return code.Lang;
            }
            return null;
        }
        public static string GetCodeTextKurz(string gruppe, int? id)
        {
            if (id.HasValue)
            {
                var code = DataRetriever.GetBezeichnerCodesets(gruppe).Find(cs => cs.Id_Bez == id);
                if (code != null) return code.Kurz;
            }
            return null;
        }
        private void AddCode(string name, string gruppe, int? id)
        {
            var text = GetCodeText(gruppe, id);
            if (text != null) Add(new LabelItem(name, text));
        }

        /// <summary>
        /// Subform for one parent. The parent's name is used as its summary, and the optional ear
        /// tag, father name and mother name rows appear only when they are not null.
        /// </summary>
        class ElternForm : Form
        {
            public ElternForm(string rolle, string name, string om, string vname, string mname) : base(rolle)
            {
                this.LongSummary = true;
                this.Summary = name;
                Add(new LabelItem("Name", name));
                if (om != null) { Add(new LabelItem("Ohrmarke", om)); }
                if (vname != null) Add(new LabelItem("Vatername", vname));
                if (mname != null) Add(new LabelItem("Muttername", mname));
            }
        }
    }
}
