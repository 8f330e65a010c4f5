/*
 * Edits one departure record for an animal. The first constructor lays out the input items, and
 * the second fills them from an open booking's Abgang data. CreateDokumentation reads the items
 * back into a TierAbgangDokumentation. Stored ids that are 0 or null leave their item untouched,
 * and unset items leave the new record's fields at their default or null. Sending requires valid
 * base data, a departure type and a buyer, and the publish summary keeps only the animal, type and
 * buyer items.
 */
using AppCore.InputForm;
using ManagementBase.Data;
using Brilavia.Data;

namespace Brilavia
{
    public class AbgangsForm : DokumentationsForm
    {
        private SingleSelectionItem art;
        private SingleSelectionItem vermarktung;
        private SingleSelectionItem abnehmer;

        private SingleSelectionItem grund;
        private SingleSelectionItem spedition;
        private TextItem kfzKennzeichen;
        private DoubleEntryItem gewicht;
        private SingleSelectionItem mwst;

        public const string Name = "Abgang";

        public AbgangsForm(Parameters parameters) : base(Name, parameters)
        {
            AddDefaultItems();

            //Abgangsart
            this.Add(art = CreateBezeichnerSelection("Art", "ABGART"));

            this.Add(vermarktung = CreateBezeichnerSelection("Vermarktung", "VMARKT"));
            //Abnehmer 
            this.Add(abnehmer = CreateAdresseSelection("Abnehmer"));

            this.Add(grund = CreateBezeichnerSelection("Gund","ABG"));

            //Spedition
            this.Add(spedition = CreateAdresseSelection("Spedition"));

            //Kennzeichen
            this.Add(kfzKennzeichen = new TextItem("KFZ-Kennzeichen", false));          
            
            AddSpacing();
            //Gewicht
            this.Add(gewicht = new DoubleEntryItem("Gewicht"));

            //MwSt.
            this.Add(mwst = CreateBezeichnerSelection("Mehrwertsteuer", "MWST"));

            AddDeleteAction();
        }

        public AbgangsForm(DokumentationsForm.Parameters parameters, RindOffeneBuchung buchung) : this(parameters)
        {
            var abg = buchung.Data.Abgang;
            // Zeitpunkt is filled from AbgDatum before SetOffeneBuchung receives the booking, so
            // the shared time field carries the stored departure date.
            abg.Zeitpunkt = abg.AbgDatum;
            SetOffeneBuchung(buchung);
            
            // The type and buyer ids are not nullable here, so 0 marks them as unset, while the
            // other references use HasValue instead.
            if (abg.Id_Bez_AbgArt != 0)
            {
                SetBezeichner(art, abg.Id_Bez_AbgArt);
            }          
            if (abg.Id_Bez_VermarktF.HasValue)
            {
                SetBezeichner(vermarktung, abg.Id_Bez_VermarktF.Value);
            }
            if (abg.Id_Abnehmer != 0)
            {
                SetAdresse(abnehmer,abg.Id_Abnehmer);
            }
            if (abg.Id_Bez_Grund.HasValue)
            {
                SetBezeichner(grund, abg.Id_Bez_Grund.Value);
            }
            if (abg.Id_Spedition.HasValue)
            {
                SetAdresse(spedition, abg.Id_Spedition.Value);
            }
            if (!string.IsNullOrEmpty(abg.KfzKennzeichen))
            {
                kfzKennzeichen.Value = abg.KfzKennzeichen;
            }
            if (abg.Gewicht.HasValue)
            {
                gewicht.Value = abg.Gewicht.Value;
            }
            if (abg.Id_Bez_MwSt.HasValue)
            {
                SetBezeichner(mwst, abg.Id_Bez_MwSt.Value);
            }
        }

        protected override TierDokumentationBase CreateDokumentation()
        {
            var doku = new TierAbgangDokumentation();
            SetBaseDataValidated(doku);
            // A single form date sets both the departure date and the shared Zeitpunkt, which
            // keeps the two equal.
            doku.AbgDatum= doku.Zeitpunkt = datum.Value;

            // With no valid selection the id is null, and Id_Bez_AbgArt keeps its default value.
            var artId = BezeichnerIdOrDefault(art);
            if (artId != null)
            {
                doku.Id_Bez_AbgArt = artId.Value;
            }
            var abnehmerId = AdresseIdOrDefault(abnehmer);
            if (abnehmerId != null)
            {
                doku.Id_Abnehmer = abnehmerId.Value;
            }
          
            doku.Id_Bez_Grund = BezeichnerIdOrDefault(grund);
            
            // Id_Spedition is written only when the selection holds an Adresse, and the ?. access
            // yields null for any other data.
            if (SelectionDataIsValid<Adresse>(spedition))
            {
                doku.Id_Spedition = (spedition.CurrentSelection.Data as Adresse)?.Id;
            }
            // The plate is copied whether or not it was entered, whereas the weight is set only
            // when the item has a value.
            doku.KfzKennzeichen = kfzKennzeichen.Value;
            if (gewicht.HasValue)
            {
                doku.Gewicht = gewicht.Value;
            }

            doku.Id_Bez_VermarktF = BezeichnerIdOrDefault(vermarktung);
            doku.Id_Bez_MwSt = BezeichnerIdOrDefault(mwst);

            return doku;
        }

        protected override bool ValidateForSending()
        {
            // The checks run left to right and stop at the first false, so a base data failure
            // skips the type and buyer checks.
            return ValidateBaseData() &&
                ValidateBezeichner(art, "Keine Abgangsart angegeben") &&
                ValidateAdresse(abnehmer, "Kein Abnehmer gewählt");
        }
        protected override bool IgnoreItemForPublishSummary(FormItem item)
        {
            // Any item other than the animal, type and buyer returns true and is left out, so the
            // weight item, for example, never appears; for those three items the base class
            // decides.
            return (item != tierSelection && item != art && item != abnehmer) ? true : base.IgnoreItemForPublishSummary(item);
        }
    }
}
