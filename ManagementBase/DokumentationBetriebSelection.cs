/*
 * Provides a multi-selection form item whose default selection is remembered between uses. On
 * exit, the names of deselected items are stored in a storage group and read back the next time
 * Create runs. It also enables or disables a set of dependent form items, depending on whether
 * anything is currently selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppCore.InputForm;
using PerpetualEngine;
using PerpetualEngine.Storage;
using static ManagementBase.ContentPublisher;

namespace ManagementBase
{
    public class DokumentationBetriebSelection : MultiSelectionItem
    {
        List<FormItem> dependingItems;

        /// <summary>
        /// Only items whose name is not in the stored list are set to selected; listed items keep
        /// whatever Selected value they came with. For example, with the stored list ["A"] and
        /// items A and B, B becomes selected and A is left unchanged.
        /// </summary>
        public static DokumentationBetriebSelection Create(List<SelectableItem> items) {
            // which items should not get selected by default?
            var deselectedItems = SimpleStorage.EditGroup("DocumentationBetriebSelection").Get<List<string>>("deselected-names")??new List<string>();
            foreach (var item in items) {
                if (!deselectedItems.Contains(item.Name))
                    item.Selected = true;
            }

            // store the current selection on exit of current form
            var selection = new DokumentationBetriebSelection(items);
            // This handler is added after the constructor's UpdateDependingItems handler. Because
            // state is stored by name, items that share a name also share their remembered state.
            selection.Exit += () => {
                var deselected = selection.SelectableItems.Where(i => !i.Selected).Select(i => i.Name).ToList();
                SimpleStorage.EditGroup("DocumentationBetriebSelection").Put("deselected-names", deselected);
            };
            return selection;
        }

        /// <summary>
        /// The title uses the plural form and the long summary only when there is more than one
        /// item.
        /// </summary>
        private DokumentationBetriebSelection(List<SelectableItem> items)
            : base(items.Count() > 1 ? Translate.Betriebe : Translate.Betrieb, items, autoSummary: true)
        {
            if (items.Count() > 1) {
                LongSummary = true;
            }
            // Re-checks the dependent items each time the selection form closes.
            Exit += UpdateDependingItems;
        }

        public List<FormItem> DependingItems {
            // This property can only be set, and setting it applies the current selection to the
            // new items at once.
            set {
                dependingItems = value;
                UpdateDependingItems();
            }
        }

        void UpdateDependingItems() {
            if (dependingItems == null)
                return;
            // Enabled is true when at least one item is selected.
            var enabled = !CurrentSelection.IsEmpty();
            foreach (var item in dependingItems) {
                // The three checks are independent, so an item matching several types is updated
                // for each of them. Items of any other type are left untouched.
                if (item is ActionItem)
                    (item as ActionItem).Enabled = enabled;
                if (item is Form)
                    (item as Form).Enabled = enabled;
                if (item is SelectableItem)
                    (item as SelectableItem).Enabled = enabled;
            }
        }
    }
}
