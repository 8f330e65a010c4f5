/*
 * A form that records drying off, with an optional treatment, technician and comment. The booking
 * constructor first builds the new-entry fields and then loads the stored values.
 * CreateDokumentation writes them back to a TierTroDokumentation. Sending needs only the base
 * data.
 */
using AppCore;
using AppCore.InputForm;
using ManagementBase.Data;

namespace Brilavia
{
    public class TrockenstellungsForm : DokumentationsForm
    {

        SingleSelectionItem behandlung;

        public const string Name = "Trockenstellung";

        public TrockenstellungsForm(Parameters parameters) : base("Trockenstellung", parameters)
        {
            AddDefaultItems();
            Add(behandlung = CreateBezeichnerSelection("Behandlung", "BEH"));
            AddTechnikerAndKommentar();

            AddDeleteAction();
        }

        public TrockenstellungsForm(Parameters parameters, RindOffeneBuchung buchung) : this(parameters)
        {
            var bu = buchung.Data.Trocken;
            // Copies the drying date into Zeitpunkt before SetOffeneBuchung receives the booking,
            // so both dates agree. This changes the stored documentation object itself.
            bu.Zeitpunkt = bu.TroDatum;
            SetOffeneBuchung(buchung);

            // Null ids leave the matching selections as built.
            if (bu.Id_Bez_Beh != null) SetBezeichner(behandlung, bu.Id_Bez_Beh.Value);
            if (bu.Id_Bez_Tech != null) SetBezeichner(techniker, bu.Id_Bez_Tech.Value);
            if (bu.Id_Bez_Kom != null) SetBezeichner(kommentar, bu.Id_Bez_Kom.Value);           
        }


        protected override TierDokumentationBase CreateDokumentation()
        {
            var dok = new Data.TierTroDokumentation();
            SetBaseDataValidated(dok);

            // Both dates come from the single date field, so they stay equal for the next edit.
            dok.TroDatum = dok.Zeitpunkt = datum.Value;
            dok.Id_Bez_Beh = BezeichnerIdOrDefault(behandlung);

            dok.Id_Bez_Tech = TechnikerId;
            dok.Id_Bez_Kom = KommentarId;
            return dok;
        }

        protected override bool ValidateForSending()
        {
            // Treatment, technician and comment are optional.
            return ValidateBaseData();
        }

    }
}
