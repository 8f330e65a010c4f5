/*
 * Builds the search form for the animal register. It has a firm multi-selection, one selectable
 * item per animal type from the "TIERART" codeset except code "B", and a stadium selection. Firm
 * and type choices are stored in SimpleStorage as lists of deselected ids, so firms or types added
 * later start out selected. The "Suche" action gathers the selected type ids, the stadium filter
 * and the selected firm ids and opens TierListeForm with them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppCore;
using AppCore.InputForm;
using ManagementBase;
using PerpetualEngine.Storage;

namespace Brilavia
{
    using Data;
    using static Brilavia.DataRetriever;

    public class KarteikarteForm : Form
    {
        /// <summary>
        /// Each access evaluates EditGroup("KarteiFilter") again.
        /// </summary>
        public static SimpleStorage FilterStore => SimpleStorage.EditGroup("KarteiFilter");
        protected MultiSelectionItem firmSelection;
        List<SelectableItem> tierarten;
        protected StadiumSelection stadien;
        public KarteikarteForm() : base("Tierkartei")
        {
            this.FormActionItems.Add(new ActionItem("Suche", ShowSearchResult) { Icon = AppIcon.search });
            
            firmSelection = CreateBetriebsauswahl();
            Add(firmSelection);
            AddHeadline("Tierart");
            tierarten = new List<SelectableItem>();
            // Null when nothing has been stored yet, and then every type starts selected.
            var deselectedTierarten = FilterStore.Get<List<int>>("deselect-tierart");
            foreach (Data.BezCodeset code in DataRetriever.GetBezeichnerCodesets("TIERART")
                .Where(bz => bz.Code != "B"))
            {   
                SelectableItem i = new SelectableItem(code.Lang, code.Id_Bez);
                i.Selected = deselectedTierarten == null || !deselectedTierarten.Contains(code.Id_Bez);
                // Every change rewrites the full list of deselected type ids, taken from all
                // items, not just the one that changed.
                i.SelectionChanged +=  it =>
                    FilterStore.Put("deselect-tierart", tierarten.Where(i => !i.Selected).Select(s => (int)s.Data).ToList());
                tierarten.Add(i);
                Add(i);
            }
            stadien = new StadiumSelection();
            Add(stadien);
            OnRefresh = SharedManagementApp.Instance.DataCenter.ManuellRefresh;
        }

        private MultiSelectionItem CreateBetriebsauswahl()
        {
            var store = PerpetualEngine.Storage.SimpleStorage.EditGroup("KarteiBetriebsSelection");
            // The fallback empty list makes every firm selected on first use.
            var deselected = store.Get<List<int>>("deselected-names") ?? new List<int>();
            var items = DataRetriever.GetFirms()
                 .Select(b => new SelectableItem(b.Name, b) { Selected = !deselected.Contains(b.Id) });

            // The label is singular only when exactly one firm exists.
            var selection = new MultiSelectionItem(GetFirms().Count == 1 ? "Betrieb" : "Betriebe", items, true)
            {
                LongSummary = true,
            };
            // Firm choices are saved only when the selection exits, while type choices are saved
            // on every change.
            selection.Exit += () => 
                store.Put("deselected-names", selection.SelectableItems
                    .Where(i => !i.Selected).Select(s => (s.Data as Data.Betrieb).Id).ToList());
            return selection;
        }

        private void ShowSearchResult()
        {
            // The query is deferred, so it reads the Selected flags only when ToList runs below.
            var selectedTierarten = tierarten
                 .Where(i => i.Selected)
                 .Select(i => (int)i.Data);
                
            Open(new TierListeForm(stadien.GetFilter(), selectedTierarten.ToList(),
                this.firmSelection.CurrentSelection.Select(i => (i.Data as Betrieb).Id).ToList()));
        }
    }
}
