/*
 * A group whose entries mirror the options selected in a multi-selection chooser form. The Add
 * action opens the chooser. UpdateEntriesFromChooser rebuilds the entries from the current
 * selection, reusing entries matched by Data and creating configured ones for the rest. Entries
 * that are forms get a remove action that closes the form, deselects the matching option and drops
 * the entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PerpetualEngine;

namespace AppCore.InputForm {
    public class SelectionDependingGroup : GroupItem {
        /// <summary>
        /// Static and read only in the constructor, so it must be set before a group is created,
        /// and it applies to every group created afterwards.
        /// </summary>
        public static bool UseRemoveAllAction = false;
        public MultiSelectionItem Chooser;

        public SelectionDependingGroup(string name) : this(name, true) {}
        public SelectionDependingGroup(string name, bool useOkButtonFunctionality) : base(name) {
            Chooser = new MultiSelectionItem("", new List<FormItem>(), false, useOkButtonFunctionality);
            GroupActionItems.Add(new ActionItem("Add", () => {
                ParentForm.Open(Chooser);
            }, false) {Icon = AppIcon.add_dark});

            if (UseRemoveAllAction) {
                ActionItem removeAllActionItem = new ActionItem("RemoveAll", () => {
                    Chooser.DeselectAll();
                    Clear();
                }, false) {Icon = AppIcon.delete};
                // The remove-all action is shown only while the group has entries: it is added on
                // the first insertion and removed once a removal leaves Count at zero.
                RangeInserted += (arg1, arg2) => {
                    if (!GroupActionItems.Contains(removeAllActionItem)){
                        GroupActionItems.Add(removeAllActionItem);
                    }
                };
                RangeRemoved += (arg1, arg2) => {
                    if (Count == 0) {
                        GroupActionItems.Remove(removeAllActionItem);
                    }
                };
            }
        }

        /// <summary>
        /// Data is compared with object ==, which is reference equality. Equal but distinct values,
        /// such as two separately boxed 5s, do not match.
        /// </summary>
        public FormItem FindEntry(object data) => this.FirstOrDefault(i => i.Data == data);

        /// <summary>
        /// Default implementation only supports string conversion
        /// </summary>
        protected virtual FormItem CreateEntry(object data) => new LabelItem(data.ToString()) {Data = data};
        
        protected virtual void ConfigureEntry(FormItem entry) {
            if (!(entry is Form parentForm)) {
                return;
            }

            ConfigureDeleteButton(parentForm);
        }

        protected virtual void ConfigureDeleteButton(Form form) {
            Action removeEntry = () => {
                    form.Close();
                    FindCorrespondingSelectableItem(form).Selected = false;
                    Remove(form);    
            };
            ActionItem removeActionItem = new ActionItem(Translate.Entfernen, removeEntry, false) {Icon = AppIcon.delete};
            // The remove action is placed second if the form has more than one action, and
            // appended otherwise. For example, [A, B] becomes [A, Remove, B], and [A] becomes [A,
            // Remove].
            if (form.FormActionItems.Count() > 1) {
                form.FormActionItems.Insert(1, removeActionItem);    
            } else {
                form.FormActionItems.Add(removeActionItem);    
            }
            
        }

        protected virtual SelectableItem FindCorrespondingSelectableItem(Form entry) {
            return Chooser.FindSelectableItem(entry.Data);
        }

        public FormItem CreateConfiguredEntry(object data) {
            FormItem item = CreateEntry(data);
            ConfigureEntry(item);
            return item;
        }

        public virtual void UpdateEntriesFromChooser() {
            // The entries follow the chooser's selection order. Clear drops any entry whose option
            // is no longer selected, and existing entries are reused so their state survives the
            // rebuild.
            List<FormItem> entries = Chooser.CurrentSelection.Select(i => FindEntry(i.Data) ?? CreateConfiguredEntry(i.Data)).ToList();

            Clear();
            InsertRange(0, entries);
        }

        protected void SetSelection(Predicate<SelectableItem> criteria) {
            // All current selections are cleared first, then every leaf matching the criteria is
            // selected, so the result depends only on the criteria.
            Chooser.FindSelectedItems().ForEach(s => s.Selected = false);
            IEnumerable<SelectableItem> selectableItems = Chooser.FindLeaves(s => s is SelectableItem && criteria(s as SelectableItem)).Cast<SelectableItem>();
            selectableItems.ForEach(s => s.Selected = true);
            UpdateEntriesFromChooser();
        }

        protected void PreselectIfOnlyOneOption() {
            // This applies only when the chooser holds exactly one top-level item and that item is
            // selectable.
            if (Chooser.Count == 1 && Chooser[0] is SelectableItem) {
                (Chooser[0] as SelectableItem).Selected = true;
            }
        }
    }
}
