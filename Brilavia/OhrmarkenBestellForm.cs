/*
 * Builds the Ohrmarkenbestellung input form: an animal selection, a choice of one or two
 * Ohrmarken, and a Grund picked from the BESTGRND designators. It then turns the entries into a
 * TierOMBestellungDokumentation. The second constructor first builds the empty form through
 * this(parameters) and then fills it from an open booking.
 */
using AppCore.InputForm;
using System.Collections.Generic;
using System.Linq;
using ManagementBase.Data;
using Brilavia.Data;

namespace Brilavia
{
    public class OhrmarkenBestellForm : DokumentationsForm
    {
        AppCore.InputForm.SingleSelectionItem anzahl;
        AppCore.InputForm.SingleSelectionItem grund;
        public const string Name = "Ohrmarkenbestellung";

        public OhrmarkenBestellForm(Parameters parameters)
            : base(Name, parameters)
        {
            AddTierSelection();
            AddSpacing();
            {
                string name = "Anzahl";
                List<AppCore.InputForm.SelectableItem> selectables = new List<AppCore.InputForm.SelectableItem>();
                selectables.Add(new AppCore.InputForm.SelectableItem("eine Ohrmarke", 1));
                selectables.Add(new AppCore.InputForm.SelectableItem("zwei Ohrmarken", 2));
                Add(anzahl = new SingleSelectionItem(name, selectables));
            }
            Add(grund = CreateBezeichnerSelection("Grund", "BESTGRND"));
            AddDeleteAction();
        }


        public OhrmarkenBestellForm(Parameters parameters, RindOffeneBuchung buchung)
            : this(parameters)
        {
            var data = buchung.Data.OhrmarkenBestellung;
            SetOffeneBuchung(buchung);
            anzahl.Select(data.Anzahl);
            // A zero Grund id means no reason was stored, so the Grund selection is left as it is.
            if (data.Id_Bez_BestellGrund != 0)
                SetBezeichner(grund, data.Id_Bez_BestellGrund);
        }

        protected override TierDokumentationBase CreateDokumentation()
        {
            TierOMBestellungDokumentation result = new TierOMBestellungDokumentation();
            SetBaseDataValidated(result);
            // Falls back to 1 when nothing is selected or the selection carries no data. The
            // selectables above carry the boxed ints 1 and 2.
            result.Anzahl = anzahl.CurrentSelection?.Data != null ? (int)anzahl.CurrentSelection.Data : 1;
            result.Id_Bez_BestellGrund = BezeichnerIdOr0(grund);
            return result;
        }

        protected override bool ValidateForSending()
        {
            // The && stops at failed base data, so the Grund check and its 'Kein Grund' message
            // only run once the base data passes.
            return ValidateBaseData() && ValidateBezeichner(grund, "Kein Grund");
        }
    }
}
