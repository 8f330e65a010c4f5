/*
 * Builds the detail form for one treatment. The date goes to the base constructor, the disease
 * code text becomes the summary, and an optional vet row follows. If medications exist, a headline
 * is followed by one block per medication with the same fields as BehandMedikamentDetail. Each
 * block also looks up the medication record through DataRetriever.GetMedikament to append its unit
 * to the dose and to resolve its administration form from the "VERABFORM" codeset.
 */
using ManagementBase;
using ManagementBase.Data;


namespace Brilavia
{
    using AppCore.InputForm;
    using Data;

    public class BehandlungDetailForm : Form
    {
        public BehandlungDetailForm(Brilavia.Data.TierBeh beh) : base(TierDetailForm.DateString(beh.Datum))
        {
            LongSummary = true;
            // Summary is assigned here because the "Art der Erkrankung" row two lines below reuses
            // it instead of doing a second code lookup.
            Summary = TierDetailForm.GetCodeText("BEH", beh.Id_Bez_Beh);
            Add((new LabelItem("Datum", TierDetailForm.DateString(beh.Datum))));
            Add((new LabelItem("Art der Erkrankung", Summary)));
            if (beh.Id_Bez_Tech != null)
            {
                Add(new LabelItem("Tierarzt", TierDetailForm.GetCodeText("TECH", beh.Id_Bez_Tech)));
            }

            // A null list and an empty list both skip the whole section, including the headline.
            if (beh.Medikamente != null && beh.Medikamente.Count > 0)
            {
                AddHeadline("Medikamente");
                // Spacing goes before every entry except the first, so three medications get two
                // separators.
                bool notFirst = false;
                foreach (Brilavia.Data.TierBehMed med in beh.Medikamente)
                {
                    if (notFirst)
                    {
                        AddSpacing();
                    }
                    else notFirst = true;
                    // The medication record may be null, and each use below checks it, so a
                    // missing record only drops the unit and the administration form.
                    Brilavia.Data.Med medikament = DataRetriever.GetMedikament(med.Id_Bez_Med);
                    Add(new LabelItem("Medikament", TierDetailForm.GetCodeText("MEDIKAMENT", med.Id_Bez_Med)));
                    if (med.Datum != null)
                    {
                        Add(new LabelItem("Datum", TierDetailForm.DateString(med.Datum)));
                    }
                    if (med.Id_Bez_Tech != null)
                    {
                        Add(new LabelItem("Techniker", TierDetailForm.GetCodeText("TECH", med.Id_Bez_Tech)));
                    }
                    if (med.BelegNr != null)
                    {
                        Add(new LabelItem("Beleg-Nr.", med.BelegNr));
                    }
                    if (med.Dosis != null)
                    {
                        // With a dose of 2.5 and a unit of "ml", the row reads "2.50 ml"; without
                        // a record or unit it reads "2.50".
                        string d = med.Dosis.Value.ToString("F2");
                        if (medikament != null && medikament.Einheit != null)
                        {
                            d = d + " " + medikament.Einheit; 
                        }
                        Add(new LabelItem("Dosis", d));
                    }
                    if (medikament != null && medikament.VerabArt != null)
                    {
                        // The codeset is fetched once per medication inside the loop; if no
                        // entry's Code equals VerabArt, an is null and the row is left out.
                        Data.BezCodeset an = DataRetriever.GetBezeichnerCodesets("VERABFORM").Find(c => c.Code == medikament.VerabArt);
                        if (an != null)
                            Add(new LabelItem("Verabreichungsart", an.Lang));
                    }
                    if (med.Kosten != null)
                    {
                        Add(new LabelItem("Kosten", med.Kosten.Value.ToString("F2")));
                    }
                    if (med.StopDatumMilch != null)
                    {
                        Add(new LabelItem("Stop Milch", TierDetailForm.DateString(med.StopDatumMilch)));
                    }
                    if (med.StopDatumFleisch != null)
                    {
                        Add(new LabelItem("Stop Fleisch", TierDetailForm.DateString(med.StopDatumFleisch)));
                    }
                }
            }
        }
    }
}
