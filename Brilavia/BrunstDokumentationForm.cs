/*
 * Edits a heat observation. It builds its own date-time item and animal selection instead of
 * calling AddDefaultItems, and both the heat date and Zeitpunkt come from that item. Sending only
 * needs valid base data.
 */
using AppCore.InputForm;
using ManagementBase.Data;
using Brilavia.Data;

namespace Brilavia
{
    public class BrunstDokumentationForm : DokumentationsForm
    {
        public const string Name = "Brunst";

        private DateTimeItem zeit;        

        public BrunstDokumentationForm(Parameters parameters) : base(Name, parameters)
        {
            Add(zeit = new DateTimeItem("Zeit"));
            AddTierSelection();            
            AddSpacing();
            AddTechnikerAndKommentar();
            AddDeleteAction();
        }

        public BrunstDokumentationForm(Parameters parameters, RindOffeneBuchung buchung) : this(parameters)
        {
            SetOffeneBuchung(buchung);           
            var brunst = buchung.Data.Brunst;
            // Here Zeitpunkt is read from the stored record into the time item after
            // SetOffeneBuchung, rather than copied from a date field beforehand.
            zeit.Value = brunst.Zeitpunkt;
            if (brunst.Id_Bez_Kom.HasValue)
            {
                SetBezeichner(kommentar, brunst.Id_Bez_Kom.Value);
            }
            if (brunst.Id_Bez_Tech.HasValue)
            {
                SetBezeichner(techniker, brunst.Id_Bez_Tech.Value);
            }
        }

        protected override TierDokumentationBase CreateDokumentation()
        {
            var doku = new TierBrDokumentation();
            SetBaseDataValidated(doku);
            // The form's own zeit item, not the base datum, sets both BrDatum and Zeitpunkt.
            doku.BrDatum = doku.Zeitpunkt = zeit.Value;
            doku.Id_Bez_Tech = TechnikerId;
            doku.Id_Bez_Kom = KommentarId;
            return doku;
        }

        protected override bool ValidateForSending()
        {
            return ValidateBaseData();
        }    
    }
}
