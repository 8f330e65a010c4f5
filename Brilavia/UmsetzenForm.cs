/*
 * A form that moves an animal to another feeding group, housing group or farm. Choosing an animal
 * prefills both groups from its current ones through RindSelectionChanged. The booking constructor
 * builds the new-entry form and then applies the stored groups, target farm, technician and
 * comment. CreateDokumentation writes them to a TierUmsetzDokumentation, and sending needs only
 * the base data.
 */
using AppCore;
using AppCore.InputForm;
using Brilavia;
using Brilavia.Data;
using System.Linq;

namespace Brilavia
{
    public class UmsetzenForm : DokumentationsForm
    {

        /// <summary>
        /// Target selections. The two groups read codes from groups FG and HG, while the farm
        /// options come from betriebe.
        /// </summary>
        SingleSelectionItem futtergruppe, haltungsgruppe, zielbetrieb;

        public const string Name = "Umsetzung";

        /// <summary>
        /// Für neue Tierbuchungen
        /// </summary>
        public UmsetzenForm(Parameters parameters) : base("Umsetzung",parameters)
        {
            AddDefaultItems();
            Add(futtergruppe = CreateBezeichnerSelection("Futtergruppe", "FG"));
            Add(haltungsgruppe = CreateBezeichnerSelection("Haltungsgruppe", "HG"));
            // Farm options are built from betriebe rather than from a code group.
            Add(zielbetrieb = new SingleSelectionItem("Betrieb", SelectionOptionsCreator.FromFirms(betriebe)));
            AddTechnikerAndKommentar();

            AddDeleteAction();

            // Registered in the constructor that the editing constructor chains to, so editing
            // forms get the handler as well.
            tierSelection.ValueChanged += RindSelectionChanged;
        }

        /// <summary>
        /// Prefills the groups with the chosen animal's current ones. Data that is not a Tier, or a
        /// null group id, leaves the selection unchanged.
        /// </summary>
        void RindSelectionChanged(SelectableItem item)
        {
            var rind = item.Data as Tier;
            if(rind != null)
            {
                if(rind.Ident.Id_Bez_Hg != null) SetBezeichner(this.haltungsgruppe, rind.Ident.Id_Bez_Hg.Value);
                if(rind.Ident.Id_Bez_Fg != null) SetBezeichner(this.futtergruppe, rind.Ident.Id_Bez_Fg.Value);
            }
        }

        /// <summary>
        /// Für die Bearbeitung offener Buchungen
        /// </summary>
        public UmsetzenForm(Parameters parameters,RindOffeneBuchung buchung) : this(parameters)
        {
            var bu = buchung.Data.Umsetzung;
            // The stored values below are applied after SetOffeneBuchung, so they come last and
            // override any earlier prefill of the same fields.
            SetOffeneBuchung(buchung);

            // Bezeichner wählen
            if(bu.Umsetz_Id_Bez_Fg != null) SetBezeichner(futtergruppe, bu.Umsetz_Id_Bez_Fg.Value);
            if(bu.Umsetz_Id_Bez_Hg != null) SetBezeichner(haltungsgruppe, bu.Umsetz_Id_Bez_Hg.Value);
            if(bu.Umsetz_Id_Betrieb != null)
            {
                // Looks up the stored farm id in the current firm list; if it is no longer there,
                // the farm selection stays as built.
                var bet = DataRetriever.GetFirms().Find(b => b.Id == bu.Umsetz_Id_Betrieb.Value);
                if(bet != null) zielbetrieb.Select(bet);
            }
            if(bu.Umsetz_Id_Bez_Tech != null) SetBezeichner(techniker, bu.Umsetz_Id_Bez_Tech.Value);
            if(bu.Umsetz_Id_Bez_Kom != null) SetBezeichner(kommentar, bu.Umsetz_Id_Bez_Kom.Value);
        }

        protected override ManagementBase.Data.TierDokumentationBase CreateDokumentation()
        {
            var dok = new Data.TierUmsetzDokumentation();
            SetBaseDataValidated(dok);
            // Zeitpunkt and Umsetz_Datum both come from the single date field.
            dok.Zeitpunkt = dok.Umsetz_Datum = datum.Value;

            dok.Umsetz_Id_Bez_Fg = BezeichnerIdOrDefault(futtergruppe);
            dok.Umsetz_Id_Bez_Hg = BezeichnerIdOrDefault(haltungsgruppe);
            // The farm id is set only when the selection holds a Betrieb; otherwise
            // Umsetz_Id_Betrieb keeps its default.
            if (SelectionDataIsValid<Data.Betrieb>(zielbetrieb))
            {
                dok.Umsetz_Id_Betrieb = (zielbetrieb.CurrentSelection.Data as Data.Betrieb).Id;
            }

            dok.Umsetz_Id_Bez_Tech = TechnikerId;
            dok.Umsetz_Id_Bez_Kom = KommentarId;
            return dok;
        }
        protected override bool ValidateForSending()
        {
            // The target groups, farm, technician and comment are all optional.
            return ValidateBaseData();
        }


    }
}
