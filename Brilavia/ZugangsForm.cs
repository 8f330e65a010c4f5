/*
 * Documentation form for recording an animal arrival, with fields for firm, date, ear tag, arrival
 * type, breed, sex, birth date and supplier. The second constructor builds the empty form through
 * this(parameters) and then fills it from an open booking, skipping values that are zero, null or
 * empty. CreateDokumentation reads the fields back into a TierZugangDokumentation.
 * ValidateForSending checks the required fields in order and stops at the first failure.
 */
using System.Linq;
using AppCore.InputForm;
using ManagementBase;
using PerpetualEngine.Storage;
using Brilavia.Data;

namespace Brilavia
{
    public class ZugangsForm : DokumentationsForm
    {
        /// <summary>
        /// Kept as fields so the booking constructor and CreateDokumentation can reach the same
        /// items that the first constructor adds.
        /// </summary>
        SingleSelectionItem zielbetrieb, art, lieferant, rasse, geschlecht;
        TextItem ohrmarke;
        DateItem geburtsdatum;
        public const string Name = "Zugang";

        /// <summary>
        /// The order of the Add calls sets the order of the items on the form.
        /// </summary>
        public ZugangsForm(Parameters parameters) : base(Name, parameters)
        {
            AddZielbetrieb();
            AddDatum();
            Add(ohrmarke = CreateLongSingleLineTextItem("Ohrmarkennummer"));
            AddSpacing();
            Add(art = CreateBezeichnerSelection("Art", "ZUGART"));
            Add(rasse = CreateSingleSelectionItem("Rasse", SelectionOptionsCreator.FromRassen(DataRetriever.GetRassen())));
            Add(geschlecht = CreateBezeichnerSelection("Geschlecht", "GSL"));
            Add(geburtsdatum = new DateItem("Geburtsdatum"));
            AddSpacing();
            Add(lieferant = CreateAdresseSelection("Lieferant"));
            AddDeleteAction();
        }

        public ZugangsForm(Parameters parameters, RindOffeneBuchung buchung) : this(parameters)
        {
            TierZugangDokumentation zug = buchung.Data.Zugang;
            zug.Zeitpunkt = zug.ZugDatum;
            SetOffeneBuchung(buchung);
            // A firm id of 0 counts as unset; an id that matches no known firm also leaves the
            // selection empty.
            if (zug.BetriebsId != 0)
            {
                Betrieb betrieb = DataRetriever.GetFirms().Find(b => b.Id == zug.BetriebsId);
                if (betrieb != null)
                    zielbetrieb.Select(betrieb);
            }
            if (!string.IsNullOrEmpty(zug.Ohrmarke))
            {
                ohrmarke.Value = zug.Ohrmarke;
            }
            // Arrival type is a non-nullable id where 0 means none, while breed, sex and supplier
            // use nullable ids.
            if (zug.Id_Bez_ZugArt != 0)
            {
                SetBezeichner(art, zug.Id_Bez_ZugArt);
            }
            if (zug.Id_Bez_Rasse != null)
            {
                // The breed is matched by Id_Ras against the stored Id_Bez_Rasse.
                var rasseX = DataRetriever.GetRassen().Find(r => r.Id_Ras == zug.Id_Bez_Rasse.Value);
                if (rasseX != null)
                    rasse.Select(rasseX);
            }
            if (zug.Id_Bez_Gsl != null)
            {
                SetBezeichner(geschlecht, zug.Id_Bez_Gsl.Value);
            }
            if (zug.Geb_Datum != null)
            {
                geburtsdatum.Value = zug.Geb_Datum.Value;
            }
            if (zug.Id_Lieferant != null)
            {
                SetAdresse(lieferant, zug.Id_Lieferant.Value);
            }
        }

        private void AddZielbetrieb()
        {
            zielbetrieb = new SingleSelectionItem("Betrieb", SelectionOptionsCreator.FromFirms(betriebe));
            Add(zielbetrieb);
        }

         protected override ManagementBase.Data.TierDokumentationBase CreateDokumentation()
         {
            TierZugangDokumentation doc = new TierZugangDokumentation();
            SetBaseDataValidated(doc);
            // If no firm is selected, BetriebsId keeps the value it has on a new
            // TierZugangDokumentation.
            Betrieb betrieb = GetSelectionData<Betrieb>(zielbetrieb);
            if (betrieb != null)
            {
               doc.BetriebsId = betrieb.Id;
            }

            doc.ZugDatum = datum.Value;
            doc.Ohrmarke = ohrmarke.Value;
            // A missing arrival type is written as 0, which the booking constructor reads back as
            // unset; sex below uses the nullable variant.
            doc.Id_Bez_ZugArt = BezeichnerIdOr0(art);
            doc.Id_Lieferant = AdresseIdOrDefault(lieferant);
            // With no breed selected, Id_Bez_Rasse is left untouched.
            Data.Rasse rasseX = GetSelectionData<Data.Rasse>(rasse);
            if (rasseX != null)
            {
                doc.Id_Bez_Rasse = rasseX.Id_Ras;
            }
            doc.Id_Bez_Gsl = BezeichnerIdOrDefault(geschlecht);
            doc.Geb_Datum = geburtsdatum.Value;
            return doc;
         }

            protected override bool ValidateForSending()
            {
                // Because of the short-circuit &&, only the first failing check runs, so its
                // message is the only one shown; birth date and supplier are not required.
                return ValidateBaseData()
                    && ValidateSelectionData<Betrieb>(zielbetrieb, "Kein Betrieb ausgewählt")
                    && ValidateBezeichner(art, "Keine Zugangsart angegeben")
                    && ValidateText(ohrmarke, "Keine Ohrmarkennummer angegeben")
                    && ValidateSelectionData<Data.Rasse>(rasse, "Keine Rasse angegeben")
                    && ValidateBezeichner(geschlecht, "Kein Geschlecht angegeben");
            }
    }
}
