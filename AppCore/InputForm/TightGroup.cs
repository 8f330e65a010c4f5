using System.Linq;

namespace AppCore.InputForm {
    /// <summary>
    /// A group that calls Sort after each add, insert or remove. Sort and Show hide the base
    /// members with new, so only calls through a TightGroup reference reach these versions.
    /// </summary>
    public class TightGroup : GroupItem {
        public TightGroup(string name) : base(name) {}

        /// <summary>Adds an Item and invokes Sort() afterwards</summary>
        public void AddItem(FormItem item) {
            this.Add(item);
            Sort();
        }

        /// <summary>Inserts an Item and invokes Sort() afterwards</summary>
        protected void InsertItem(int i, FormItem item) {
            this.Insert(i, item);
            Sort();
        }

        /// <summary>Removes an Item and invokes Sort() afterwards</summary>
        protected void RemoveItem(FormItem item) {
            // Sort runs even when the item was not in the group.
            if (this.Contains(item)) this.Remove(item);
            Sort();
        }

        /// <summary>Can/Should be implemented by subclasses to provide method to group/sort items, etc</summary>
        public virtual new void Sort() {}
        
        /// <summary>Shows this item</summary>
        public virtual new void Show() {}
    }
}
