/*
 * A filterable sub-form of selectable entries in which several can be chosen. The selection state
 * lives on the SelectableItem leaves: CurrentSelection reads it by searching and writes it by
 * setting each leaf's Selected flag. Entering takes a snapshot of the selection. With the OK
 * button enabled, leaving restores that snapshot unless OK was pressed, so leaving any other way
 * cancels changes. Items inserted later are subscribed through RangeInserted, so their changes are
 * passed on as SelectionAdded and SelectionRemoved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PerpetualEngine;
using PerpetualEngine.Storage;

namespace AppCore.InputForm
{
    public class MultiSelectionItem : FilterableForm
    {
        private List<SelectableItem> initialSelection;

        public MultiSelectionItem(string name) : this(name, new List<FormItem>(), false) { }

        public MultiSelectionItem(string name, IEnumerable<FormItem> items, bool autoSummary = false)
            : this(name, items, autoSummary, true) { }

        public event Action<SelectableItem> SelectionAdded = (a) => { };

        public event Action<SelectableItem> SelectionRemoved = (a) => { };

        private bool ResetSelectionOnExit = true;

        public MultiSelectionItem(string name, IEnumerable<FormItem> items, bool autoSummary, bool useOkButtonFunctionality) : base(name)
        {
            if (useOkButtonFunctionality)
            {
                FormActionItems.Add(new ActionItem(Translate.OK, () =>
                {
                    // Marks this exit as confirmed, so the Exit handler below keeps the current
                    // choice instead of restoring the snapshot.
                    ResetSelectionOnExit = false;
                    Close();

                })
                {
                    Icon = AppIcon.check_dark,

                });
            }


            // Each inserted range is subscribed entry by entry; for example, index 2 and count 3
            // subscribe Items[2] through Items[4].
            RangeInserted += (index, count) =>
            {
                for (int i = index; i < index + count; i++)
                {
                    SubscribeToSelectionChanged(Items[i]);
                }
            };
            AddAll(items);
            // The snapshot is a new list, so later toggling does not change it.
            Enter += () => initialSelection = CurrentSelection;
            Exit += () =>
            {
                if (useOkButtonFunctionality && ResetSelectionOnExit == true)
                {
                    CurrentSelection = initialSelection;
                }
                // Reset on every exit, so the next exit restores again unless OK is pressed.
                ResetSelectionOnExit = true;
            };

            if (autoSummary)
            {
                UpdateSummary();
                // Exit handlers run in the order they were added, so the summary is built after
                // any restore above.
                Exit += UpdateSummary;
            }
        }

        public List<SelectableItem> CurrentSelection
        {
            get { return this.FindSelectedItems(); }
            set
            {
                // Every leaf not in value is deselected, so assigning an empty list clears the
                // whole selection.
                SelectableItems.ForEach((s) => s.Selected = value.Contains(s));
            }
        }

        public List<SelectableItem> SelectableItems
        {
            get
            {
                var selectables = this.FindLeaves(item => item is SelectableItem);
                return selectables.Cast<SelectableItem>().ToList();
            }
        }

        public void Select(object data)
        {
            FindSelectableItem(data).Selected = true;
        }

        public void Deselect(object data)
        {
            FindSelectableItem(data).Selected = false;
        }

        public void DeselectAll()
        {
            SelectableItems.ForEach((s) => s.Selected = false);
        }

        public void UpdateSummary()
        {
            // The names of the selected items are joined with ", " and shortened by Ellipsis(80).
            this.Summary = string.Join(", ", this.CurrentSelection.Select((i) => i.Name)).Ellipsis(80);
        }

        void SubscribeToSelectionChanged(FormItem i)
        {
            if (i is CompositeItem)
            {
                SubscribeToSelectionChanged(i as CompositeItem);
            }
            else if (i is SelectableItem)
            {
                SubscribeToSelectionChanged(i as SelectableItem);
            }
        }

        void SubscribeToSelectionChanged(CompositeItem i)
        {
            var selectables = i.FindLeaves(item => item is SelectableItem).Cast<SelectableItem>();
            selectables.ForEach((s) => SubscribeToSelectionChanged(s));
        }


        public void SubscribeToSelectionChanged(SelectableItem s)
        {
            // Calling this twice for the same leaf passes each change on twice, because nothing
            // here removes the handler.
            s.SelectionChanged += (item) =>
            {
                if (item.Selected)
                {
                    SelectionAdded(item);
                }
                else
                {
                    SelectionRemoved(item);
                }
            };
        }

        /// <summary>
        /// Data is compared by reference. The result is null when no leaf matches, so Select and
        /// Deselect then throw NullReferenceException.
        /// </summary>
        public SelectableItem FindSelectableItem(object data)
        {
            return this.FindLeaf(i => i.Data == data) as SelectableItem;
        }

        public override string BackButtonText
        {
            get
            {
                return Translate.Abbrechen;
            }
        }

    }
}
