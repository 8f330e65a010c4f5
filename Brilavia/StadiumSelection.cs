/*
 * Shows a chooser of stadium codes from the "STATUS" codeset group plus an extra "ohne Stadium"
 * entry, and stores the chosen stadiums with their intervals as JSON under the "stadien" key in
 * FilterStore. The constructor reads that JSON once into initData. That value sets which items
 * start selected and which interval each new entry starts with. Closing the chooser rebuilds the
 * entries and saves, leaving an entry saves again, and deselecting a stadium removes it from the
 * stored filter at once.
 */
using System;
using System.Collections.Generic;

using System.Linq;


using static Brilavia.TierListeForm;
using AppCore.InputForm;
using ManagementBase;
using static Brilavia.KarteikarteForm;
using Newtonsoft.Json;
using Brilavia.Data;

namespace Brilavia
{
    public class StadiumSelection : SelectionDependingGroup
    {
        /// <summary>
        /// Intervals as read from the store at construction. It stays null when nothing is stored
        /// or the JSON fails to parse, and it is not refreshed by later saves.
        /// </summary>
        private List<TierListeForm.StadiumInterval> initData;

        public StadiumSelection() : base("Stadium")
        {

            var filter = FilterStore.Get<String>("stadien");

            // Fill the Stadiums from filter
            try
            {
                if (!String.IsNullOrEmpty(filter))
                {
                    initData = JsonConvert.DeserializeObject<List<TierListeForm.StadiumInterval>>(filter);
                }
            }
            catch (Exception)
            {
                // A stored value that cannot be parsed is treated like no value, so every stadium
                // starts selected instead of the constructor throwing.
                initData = null;
            }


            this.Chooser.Name = "Auswählen ...";

            // Add the Stadiums to Chooser
            foreach (var codeset in DataRetriever.GetBezeichnerCodesets("STATUS"))
            {

                var item = new SelectableItem(codeset.Lang, SelectableItem.SelectionStyle.Single);
                item.Data = new TierListeForm.Stadium(codeset.Kurz, codeset.Lang, codeset);
                // Selected when no filter was stored; otherwise selected only when the stored
                // filter holds a stadium with the same Id_Bez.
                item.Selected = initData == null || initData.Find(s => s.Code.Id_Bez == codeset.Id_Bez) != null;
                item.LongSummary = true;

                this.Chooser.Add(item);
            }
            // Synthetic codeset with Id_Bez 0 standing for "no stadium". It is stored and matched
            // by id just like the real codes.
            var codes = new BezCodeset();
            codes.Kurz = "os";
            codes.Lang = "ohne Stadium";
            codes.Id_Bez = 0;
            var ohneStadiumItem = new SelectableItem(codes.Lang, SelectableItem.SelectionStyle.Single);
            ohneStadiumItem.Data = new TierListeForm.Stadium(codes.Kurz, codes.Lang, codes);
            ohneStadiumItem.Selected = initData == null || initData.Find(s => s.Code.Id_Bez == codes.Id_Bez) != null;
            ohneStadiumItem.LongSummary = true;
            this.Chooser.Add(ohneStadiumItem);

            Chooser.Exit += UpdateEntriesAndSave;
            // Runs once here so that entries for the initially selected items exist before the
            // chooser is first closed.
            UpdateEntriesFromChooser();

            Chooser.SelectionRemoved += (item) =>
            {
                var currentFilter = GetFilter();
                // Matches by Id_Bez rather than by reference, because GetFilter builds new
                // StadiumInterval objects on every call.
                var toRemove = currentFilter.Find(f => f.Code.Id_Bez == (item.Data as TierListeForm.Stadium).Code.Id_Bez);
                if (toRemove != null)
                {
                    currentFilter.Remove(toRemove);
                    SaveFilter(currentFilter);
                }
            };

        }

        private void UpdateEntriesAndSave()
        {
            UpdateEntriesFromChooser();
            SaveFilter();
        }

        public List<Stadium> Stadien
        {
            get
            {
                return Items.Select(i => i.Data as Stadium).ToList();

            }
        }

        protected override FormItem CreateEntry(object data)
        {

            StadiumInterval interval = null; ;
            Stadium stad = data as Stadium;
            if (initData != null)
            {
                // A stored interval with the same Id_Bez seeds the new entry. Without one, the
                // single-argument StadiumItem constructor is used.
                interval = initData.Find(s => s.Code.Id_Bez == stad.Code.Id_Bez);
            }


            var item = interval == null ? new StadiumItem(data as Stadium) : new StadiumItem(data as Stadium, interval);
            item.Exit += SaveFilter;

            return item;
        }

        public List<StadiumInterval> GetFilter()
        {
            var stadien = new List<StadiumInterval>();
            // Only items that are StadiumItem contribute, each pairing its current interval with
            // its Stadium code. The result therefore reflects the entries as they are now, not
            // initData.
            stadien.AddRange(
                Items
                .Where(i => i is StadiumItem)
                .Select(i => new StadiumInterval((i as StadiumItem).GetStadiumInterval(), (i.Data as TierListeForm.Stadium).Code))
            );

            return stadien;
        }

        private void SaveFilter()
        {
            SaveFilter(GetFilter());
        }

        // Save as json String
        private void SaveFilter(List<StadiumInterval> filter)
        {
            // Replaces the whole "stadien" value. An empty list serializes to "[]", which the
            // constructor reads as a non-null filter, so on the next load no stadium starts
            // selected.
            var jsonData = JsonConvert.SerializeObject(filter);
            FilterStore.Put<String>("stadien", jsonData);
        }
    }
}
