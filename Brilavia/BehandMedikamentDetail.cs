/*
 * Builds a read-only detail form for one medication entry of a treatment. The medication's code
 * text goes to the base constructor, and each field that is not null adds one labelled row, so
 * missing values leave no empty row. Codes are resolved through TierDetailForm.GetCodeText with
 * the groups "MEDIKAMENT" and "TECH".
 */
using ManagementBase;
using ManagementBase.Data;

namespace Brilavia
{
    using AppCore.InputForm;
    using Data;

    public class BehandMedikamentDetail : Form
    {
        public BehandMedikamentDetail(Brilavia.Data.TierBehMed med) : base(TierDetailForm.GetCodeText("MEDIKAMENT", med.Id_Bez_Med))
        {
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
                // "F2" always prints two decimals in the current culture, so a dose of 2.5 shows
                // as "2.50"; Value is read only after the null check.
                Add(new LabelItem("Dosis", med.Dosis.Value.ToString("F2")));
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
