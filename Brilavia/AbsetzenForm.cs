/*
 * Edits a weaning record made of the default items, the calf's ear tag number, a technician and a
 * comment. The form loads these from an open booking and writes them into a
 * TierAbsetzDokumentation. The record can be sent only once base data and an ear tag are present.
 */
using AppCore.InputForm;
using ManagementBase.Data;
using Brilavia.Data;

namespace Brilavia
{
    public class AbsetzenForm : DokumentationsForm
    {
        private TextItem ohrmarke;

        public const string Name = "Absetzen";

        public AbsetzenForm(Parameters parameters) : base(Name, parameters)
        {           
            AddDefaultItems();

            this.Add(ohrmarke = CreateLongSingleLineTextItem("Ohrmarkennummer Kalb"));
            AddSpacing();
            AddTechnikerAndKommentar();

            AddDeleteAction();
        }

        public AbsetzenForm(Parameters parameters, RindOffeneBuchung buchung) : this(parameters)
        {
            var bZ = buchung.Data.Absetzen;
            // The weaning date is copied into Zeitpunkt before the booking is handed to
            // SetOffeneBuchung, so the shared time field holds the stored date.
            bZ.Zeitpunkt = bZ.AbsetzDatum; 
            SetOffeneBuchung(buchung);
            if (!string.IsNullOrEmpty(bZ.KalbOM))
            {
                ohrmarke.Value = bZ.KalbOM;
            }
            if (bZ.Id_Bez_Kom.HasValue)
            {
                SetBezeichner(kommentar, bZ.Id_Bez_Kom.Value);
            }
            if (bZ.Id_Bez_Tech.HasValue)
            {
                SetBezeichner(techniker, bZ.Id_Bez_Tech.Value);
            }
        }

        protected override TierDokumentationBase CreateDokumentation()
        {
            var doku = new TierAbsetzDokumentation();
            SetBaseDataValidated(doku);
            doku.AbsetzDatum = doku.Zeitpunkt = datum.Value;           
            // An empty ear tag leaves KalbOM unset rather than storing an empty string.
            if (!string.IsNullOrEmpty(ohrmarke.Value))
            {
                doku.KalbOM = ohrmarke.Value;
            }

            doku.Id_Bez_Tech = TechnikerId;
            doku.Id_Bez_Kom = KommentarId;
            return doku;
        }

        protected override bool ValidateForSending()
        {
            return ValidateBaseData() &&
                ValidateText(ohrmarke, "Keine Ohrmarkennummer für Kalb angegeben");
        }
    }
}
