/*
 * A form for a pregnancy check, with a result, week of pregnancy, a Verkalbt checkbox, technician
 * and comment. The booking constructor builds the empty form, sets Zeitpunkt to TuDatum, and then
 * loads the stored values. CreateDokumentation maps the fields back to a TierTuDokumentation. A
 * result is required unless Verkalbt is ticked.
 */
using AppCore;
using AppCore.InputForm;

namespace Brilavia
{
    public class TrächtigkeitsUntersuchungsForm : DokumentationsForm
    {

        SingleSelectionItem ergebnis;
        SelectableItem verkalbt;
        NumberEntryItem woche;

        public const string Name = "Trächtigkeitsuntersuchung";

        /// <summary>
        /// Nur für den Erstelldialogue
        /// </summary>
        public TrächtigkeitsUntersuchungsForm(Parameters parameters) : base("Trächtigkeitsuntersuchung", parameters)
        {
            AddDefaultItems();
            Add(ergebnis = CreateBezeichnerSelection("Ergebnis", "TU"));
            AddSpacing();
            Add(woche = new NumberEntryItem("Trächtigkeitswoche"));
            Add(verkalbt = new SelectableItem("Verkalbt", false, SelectableItem.SelectionStyle.Checkbox));
            AddTechnikerAndKommentar();

            AddDeleteAction();
        }

        /// <summary>
        /// Nur für eine geöffnete Buchung
        /// </summary>
        public TrächtigkeitsUntersuchungsForm(Parameters parameters, RindOffeneBuchung buchung) : this(parameters)
        {
            var bu = buchung.Data.Trächtigkeit;
            // Mirrors TuDatum into Zeitpunkt on the stored documentation before SetOffeneBuchung
            // is called.
            bu.Zeitpunkt = bu.TuDatum;
            SetOffeneBuchung(buchung);

            // A result id of 0, a null week or an unticked Verkalbt leaves the field at its
            // default.
            if (bu.Id_Bez_TuErg != 0) SetBezeichner(ergebnis, bu.Id_Bez_TuErg);
            if (bu.TrWoche != null) this.woche.Value = bu.TrWoche.Value;
            if(bu.Verkalbt) this.verkalbt.Selected = true;

            // The technician is applied only when that field exists.
            if (bu.Id_Bez_Tech != null && techniker != null) SetBezeichner(techniker, bu.Id_Bez_Tech.Value);
            if (bu.Id_Bez_Kom != null)SetBezeichner(kommentar, bu.Id_Bez_Kom.Value);
        }
     
        protected override ManagementBase.Data.TierDokumentationBase CreateDokumentation()
        {
            var dok = new Data.TierTuDokumentation();
            SetBaseDataValidated(dok);

            // Both dates come from the single date field.
            dok.TuDatum = dok.Zeitpunkt = datum.Value;

            dok.Verkalbt = verkalbt.Selected;
            if (dok.Verkalbt)
            {
                dok.Id_Bez_TuErg = BezeichnerIdOr0(ergebnis);                
            }
            else
            {
                dok.Id_Bez_TuErg = BezeichnerIdOr0(ergebnis);
            }
            // An empty week field leaves TrWoche unset; otherwise the rounded value is stored.
            if (woche.HasValue) dok.TrWoche = woche.RoundedValue;

            dok.Id_Bez_Tech = TechnikerId;
            dok.Id_Bez_Kom = KommentarId;
            return dok;
        }

        protected override bool ValidateForSending()
        {
            // Short-circuits: with Verkalbt ticked, the result check and its message are skipped,
            // so the booking can be sent without a result.
            return this.ValidateBaseData() && (verkalbt.Selected || this.ValidateBezeichner(ergebnis, "Kein Ergebnis gewählt"));
        }

    }
}
