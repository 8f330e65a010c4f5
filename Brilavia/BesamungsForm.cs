/*
 * Edits an insemination record and links the chosen cow to its mating suggestions. When the animal
 * selection changes, UpdateAnpaarungsVorschlag rebuilds a group of suggested bulls at the top of
 * the bull list. Tapping a suggestion selects the same bull in the main list, and any change to
 * the bull selection marks the matching suggestions. vorschlagTappedEnabled breaks the loop
 * between these two handlers. CreateDokumentation writes the bull, code, technician and comment
 * ids, and sending requires a bull.
 */
using AppCore.InputForm;
using ManagementBase.Data;
using Brilavia.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brilavia
{
    public class BesamungsForm : DokumentationsForm
    {
        private SingleSelectionItem bulleSelection;
        private SingleSelectionItem besamungsCode;

        /// <summary>
        /// Listet die Anpaarungsvorschläge des gewählten Tiers innerhalb der Bullenauswahl.
        /// </summary>
        private GroupItem anpaarungsVorschlag;

        public const string Name = "Besamung";

        // Suppresses VorschlagTapped while SetVorschlagSelection updates the
        // selection state of the suggestion entries.
        private bool vorschlagTappedEnabled;

        public BesamungsForm(Parameters parameters) : base(Name, parameters)
        {
            anpaarungsVorschlag = new GroupItem("Anpaarungsvorschlag");
            vorschlagTappedEnabled = true;
            AddDefaultItems();
            AddBulleSelection();
            this.Add(besamungsCode = CreateBezeichnerSelection("Besamungscode", "BESCODE"));            
            AddSpacing();
            AddTechnikerAndKommentar();
            AddDeleteAction();

            // Both handlers are attached only after every item exists, because bulleSelection is
            // created inside AddBulleSelection.
            tierSelection.ValueChanged += UpdateAnpaarungsVorschlag;
            bulleSelection.ValueChanged += SetVorschlagSelection;
        }

        public BesamungsForm(Parameters parameters, RindOffeneBuchung buchung) : this(parameters)
        {
            var besamung = buchung.Data.Besamung;
            besamung.Zeitpunkt = besamung.BsDatum;
            SetOffeneBuchung(buchung);
            // Id_Bulle is not nullable, so 0 means no bull was stored.
            if (besamung.Id_Bulle != 0) 
            {
                var bulle = DataRetriever.GetBullen().Find(b=>b.Ident.Id_Tier == besamung.Id_Bulle);
                if (bulle != null)
                {
                    // Entries are matched by Data == bulle, so an entry is found only if it holds
                    // the same object GetBullen returned in the lookup above; with no match the
                    // bull stays unselected.
                    var item = bulleSelection.OfType<SelectableItem>().FirstOrDefault(i =>i.Data == bulle);
                    if (item != null)
                    {                                                
                        item.Selected = true;
                    }
                }
            }
            if (besamung.Id_Bez_BsCode.HasValue)
            {
                SetBezeichner(besamungsCode, besamung.Id_Bez_BsCode.Value);
            }
            if (besamung.Id_Bez_Kom.HasValue)
            {
                SetBezeichner(kommentar, besamung.Id_Bez_Kom.Value);
            }
            if (besamung.Id_Bez_Tech.HasValue)
            {
                SetBezeichner(techniker, besamung.Id_Bez_Tech.Value);
            }
        }

        private void UpdateAnpaarungsVorschlag(AppCore.InputForm.SelectableItem item)
        {
            var tier = item.Data as Tier;
            if (tier == null)
            {
                return;
            }

            // A cow without suggestions has the group removed from the bull list instead of
            // showing it empty.
            if (tier.AnpaarVorschlaege == null || !tier.AnpaarVorschlaege.Any())
            {
                bulleSelection.Remove(anpaarungsVorschlag);
                return;
            }

            if (!bulleSelection.Contains(anpaarungsVorschlag))
            {
                bulleSelection.Insert(0, anpaarungsVorschlag);
            }

            // Handlers are detached before Clear, so the discarded entries stop calling
            // VorschlagTapped.
            foreach (var entry in anpaarungsVorschlag.OfType<SelectableItem>())
            {
                entry.SelectionChanged -= VorschlagTapped;
            }
            anpaarungsVorschlag.Clear();
            // Suggestions are mapped to known bulls by Id_Tier, and unknown ones are dropped:
            // suggestions for bulls 5 and 9, when only 5 is in GetBullen, give one entry.
            SelectableItem[] items = tier.AnpaarVorschlaege
                .Select(v => DataRetriever.GetBullen().FirstOrDefault(b => b.Ident.Id_Tier == v.Id_Bulle))
                .Where(b => b != null)
                .Select(b => SelectionOptionsCreator.CreateBulleItem(b)).ToArray();
            foreach (var entry in items)
            {
                entry.SelectionChanged += VorschlagTapped;
            }
            anpaarungsVorschlag.AddAll(items);
        }

        private void VorschlagTapped(AppCore.InputForm.SelectableItem selItem)
        {
            // Picking a suggestion selects the bull with the same Id_Tier in the main list and
            // then closes the selection.
            if (vorschlagTappedEnabled)
            {
                var selData = selItem.Data as Bulle;
                var tierId = selData.Ident.Id_Tier;
                var bulle = bulleSelection.OfType<SelectableItem>().FirstOrDefault(i => i.Data != null && (i.Data as Bulle).Ident.Id_Tier == tierId);
                bulle.Selected = true;
                bulleSelection.Close();
            }
        }

        private void SetVorschlagSelection(AppCore.InputForm.SelectableItem item)
        {
            // Selecting bull 7 sets Selected on the suggestion with Id_Tier 7 and clears it on all
            // the others; with no bull selected the id falls back to 0.
            var idTier = (item.Data as Bulle)?.Ident.Id_Tier ?? 0;
            // The previous flag value is restored instead of true, so a call made while the flag
            // is already off leaves it off.
            bool wasEnabled = vorschlagTappedEnabled;
            vorschlagTappedEnabled = false;
            foreach (var vorschlag in anpaarungsVorschlag.OfType<SelectableItem>())
            {
                vorschlag.Selected = (vorschlag.Data as Bulle).Ident.Id_Tier == idTier;
            }
            vorschlagTappedEnabled = wasEnabled;
        }

        private void AddBulleSelection()
        {
            var bullen = SelectionOptionsCreator.FromBullen(DataRetriever.GetBullen());
            bulleSelection = AddSingleSelectionItem("Bulle", bullen);          
        }

        protected override TierDokumentationBase CreateDokumentation()
        {
            var doku = new TierBsDokumentation();
            SetBaseDataValidated(doku);
            doku.BsDatum = doku.Zeitpunkt = datum.Value;

            // Without a selected bull, Id_Bulle keeps its default value.
            Bulle bulle = GetSelectionData<Bulle>(bulleSelection);
            if (bulle != null)
            {
                doku.Id_Bulle = bulle.Ident.Id_Tier;
            }

            doku.Id_Bez_BsCode = BezeichnerIdOrDefault(besamungsCode);
            doku.Id_Bez_Tech = TechnikerId;
            doku.Id_Bez_Kom = KommentarId;

            return doku;
        }

        protected override bool ValidateForSending()
        {
            return ValidateBaseData() &&
                this.ValidateSelectionData<Bulle>(bulleSelection, "Kein Bulle gewählt");
        }
    }
}
