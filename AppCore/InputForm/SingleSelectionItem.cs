/*
 * A filterable form that tracks one current option and shows it as its summary. Selectable leaves
 * in inserted items are subscribed: a tap closes the form, and any change to their selection is
 * routed into CurrentSelection. Removed items are unsubscribed. The CurrentSelection setter
 * deselects the previous option, marks the new one selected without re-entering itself, refreshes
 * the summary and raises ValueChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PerpetualEngine;

namespace AppCore.InputForm {
    public class SingleSelectionItem : FilterableForm {
        public event Action<SelectableItem> ValueChanged = a => { };

        public SingleSelectionItem(string name, IEnumerable<FormItem> items) : base(name) {
            // AddAll below fires this handler, so the options passed to the constructor are
            // subscribed before the initial selection is chosen.
            RangeInserted += (index, count) => Configure(GetRange(index, count)
                .FindLeaves(item => item is SelectableItem, item => item is SingleSelectionItem)
                .Cast<SelectableItem>());
            WillRemoveItems += removedItems => ClearConfiguration(removedItems
                .FindLeaves(item => item is SelectableItem, item => item is SingleSelectionItem)
                .Cast<SelectableItem>());
            AddAll(items);

            // If exactly one option is already selected, it becomes the current selection.
            // Otherwise, for example with none or two selected, the first top-level item is used
            // if it is selectable; if not, there is no selection.
            List<SelectableItem> selectedItems = this.FindSelectedItems();
            if (selectedItems.Count == 1)
                CurrentSelection = selectedItems[0];
            else if (Items.Count > 0 && Items.First() is SelectableItem) CurrentSelection = Items.First() as SelectableItem;
        }

        public SingleSelectionItem(string name, IEnumerable<FormItem> items, Action<SelectableItem> onValueChanged) : this(name, items) {
            ValueChanged += onValueChanged;
        }

        private SelectableItem currentSelection;

        public SelectableItem CurrentSelection {
            get => currentSelection;
            set {
                // Bail out early if the value hasn't actually changed
                if (currentSelection == value) return;

                // Do this first to deselect old item even if it isn't actually visible.
                ApplySingleSelectionConstraint(value);

                currentSelection = value;
                EnsureSelected(value);
                UpdateSummary();
                ValueChanged(value);
            }
        }

        /// <summary>
        /// Matching uses Equals on the option's Data, and a null argument matches an option whose
        /// Data is null. If nothing matches, the selection becomes null.
        /// </summary>
        public void Select(object data) {
            CurrentSelection = FindSelectableItem(data);
        }

        /// <summary>
        /// If no selectable leaf satisfies the criteria, the selection is cleared to null.
        /// </summary>
        public void Select(Predicate<SelectableItem> criteria) {
            CurrentSelection = this.FindLeaf(s => s is SelectableItem && criteria(s as SelectableItem)) as SelectableItem;
        }

        private void Configure(IEnumerable<SelectableItem> items) {
            items.ForEach(s => {
                s.Tapped += SelectableTapped;
                s.SelectionChanged += UpdateSelection;
            });
        }

        private void ClearConfiguration(IEnumerable<SelectableItem> items) {
            items.ForEach(s => {
                s.Tapped -= SelectableTapped;
                s.SelectionChanged -= UpdateSelection;
            });
        }

        /// <summary>
        /// Runs after the option's default Tapped toggle, so the selection is already updated when
        /// the form closes.
        /// </summary>
        private void SelectableTapped(SelectableItem s) {
            Close();
        }

        private void UpdateSelection(SelectableItem s) {
            // Any selection change, selecting or deselecting, is routed through CurrentSelection.
            // Deselecting the current option selects it again, so one option stays selected.
            if (s == currentSelection)
                EnsureSelected(s);
            CurrentSelection = s;
        }

        private Func<SelectableItem, string> customSummary;
        public Func<SelectableItem, string> CustomSummary {
            get => customSummary;
            set {
                customSummary = value;
                UpdateSummary();
            }
        }

        /// <summary>
        /// Because this method hides the base Clear with new, a call made through a base-type
        /// reference does not reset the selection or the summary.
        /// </summary>
        public new void Clear() {
            base.Clear();
            CurrentSelection = null;
            Summary = "";
        }

        public void UpdateSummary() {
            if (currentSelection != null) {
                // Uses CustomSummary when it is set, otherwise the option's Name; assigning
                // CustomSummary refreshes the summary immediately.
                Summary = CustomSummary != null ? CustomSummary(currentSelection) : currentSelection.Name;
            } else {
                Summary = "";
            }
        }

        private void ApplySingleSelectionConstraint(SelectableItem newValue) {
            if (currentSelection != null) {
                // Unsubscribed while Selected is set, so the change does not re-enter the
                // CurrentSelection setter; an option no longer in this form stays unsubscribed.
                currentSelection.SelectionChanged -= UpdateSelection;
                if (currentSelection == newValue)
                    currentSelection.Selected = true;
                else
                    currentSelection.Selected = false;
                if (this.FindLeaf(i => i == currentSelection) != null)
                    currentSelection.SelectionChanged += UpdateSelection;
            }
        }

        private void EnsureSelected(SelectableItem item) {
            if (item is null || item.Selected) return;
            // The handler is unsubscribed around the assignment, so marking the item selected does
            // not re-enter CurrentSelection through UpdateSelection.
            item.SelectionChanged -= UpdateSelection;
            item.Selected = true;
            item.SelectionChanged += UpdateSelection;
        }

        private SelectableItem FindSelectableItem(object data) {
            // Options with null Data are compared by ==, because calling Equals on null would
            // throw.
            return this.FindLeaf(i => i.Data != null ? i.Data.Equals(data) : i.Data == data) as SelectableItem;
        }
    }
}
