/*
 * Holds an ordered list of child form items and reports structural changes through delegates that
 * a view layer can observe. Every add and insert ends up in InsertRange, and every removal ends up
 * in RemoveRange, so parent links and the RangeInserted, WillRemoveItems and RangeRemoved
 * notifications are handled in one place. Removal notifies before the list changes and again
 * after, which gives observers both the outgoing items and their former positions. After
 * deserialization the delegates are reset and the parent links are restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace AppCore.InputForm
{
	[Serializable]
	public abstract class CompositeItem : LabelItem, IEnumerable<FormItem>
	{
		/// <summary>
		/// A new list is built on each read, so callers get a snapshot that does not follow later
		/// changes or visibility flips.
		/// </summary>
		public List<FormItem> VisibleItems => Items.Where(i => i.Visible).ToList();

		protected List<FormItem> Items = new List<FormItem>();
		[NonSerialized]
		public Action<int, int> RangeInserted = delegate { };
		[NonSerialized]
		public Action<int, int> RangeRemoved = delegate { };
		[NonSerialized]
		public Action<List<FormItem>> WillRemoveItems = delegate { };

		protected CompositeItem(string name)
			: base(name)
		{
		}

		public CompositeItem Add(FormItem item)
		{
			Insert(Items.Count, item);
			return this;
		}

		public void AddAll(IEnumerable<FormItem> items)
		{
			InsertRange(Items.Count, items);
		}

		public void AddAll(params FormItem[] items)
		{
			AddAll(items.ToList());
		}

		public void Insert(int index, FormItem item)
		{
			InsertRange(index, new List<FormItem> { item });
		}

		public void InsertRange(int index, IEnumerable<FormItem> items)
		{
			// The source is materialized once so that a lazy sequence is not enumerated several
			// times by the checks, the insert and the count.
			items = items.ToList();
			if (!items.Any()) {
				return;
			}
			// An item that is already a child makes the whole batch fail before anything changes.
			if (items.Any(i => Items.Contains(i))) {
				throw new System.InvalidOperationException("Adding multiple times the same instanace of a composite item is not allowed");
			}
			Items.InsertRange(index, items);
			foreach (var item in items) {
				item.Parent = this;
			}
			// For example, inserting two items at index 3 reports (3, 2).
			RangeInserted(index, items.Count());
		}

		public void Remove(FormItem item)
		{
			var index = Items.IndexOf(item);
			if (index < 0) {
				return;
			}

			RemoveAt(index);
		}

		public void RemoveAt(int index)
		{
			RemoveRange(index, 1);
		}

		public void RemoveRange(int index, int count)
		{
			// GetRange throws for an invalid index or count before any notification or parent
			// change happens.
			var toRemove = Items.GetRange(index, count);
			// Observers see the items while they are still in the list and still linked to this
			// parent.
			WillRemoveItems(toRemove);
			foreach (var item in toRemove) {
				item.Parent = null;
			}
			Items.RemoveRange(index, count);

			RangeRemoved(index, count);
		}

		public void RemoveAllWithExclusion(List<FormItem> exclusion)
		{
			// Iterating from the end means each removal does not shift the indexes that are still
			// to be visited.
			for (var i = Count - 1; i >= 0; i--) {
				var item = Items[i];
				if (!exclusion.Contains(item)) {
					Remove(item);
				}
			}
		}

		public void RemoveAll(IEnumerable<FormItem> items)
		{
			foreach (var item in items) {
				Remove(item);
			}
		}

		public void Clear()
		{
			// Skipping the empty case avoids firing removal notifications for zero items.
			if (Items.Count > 0) {
				RemoveRange(0, Items.Count);
			}
		}

		public int Count => Items.Count;

		public int IndexOf(FormItem item) => Items.IndexOf(item);

		public List<FormItem> FindAll(Predicate<FormItem> match) => Items.FindAll(match);

		public FormItem this[int index] => Items[index];

		public List<FormItem> GetRange(int index, int count) => Items.GetRange(index, count);

		IEnumerator IEnumerable.GetEnumerator()
		{
			foreach (var item in Items) {
				yield return item;
			}
		}

		IEnumerator<FormItem> IEnumerable<FormItem>.GetEnumerator()
		{
			foreach (var item in Items) {
				yield return item;
			}
		}

		public override void OnDeserialization(object sender)
		{
			base.OnDeserialization(sender);
			RangeInserted = delegate { };
			RangeRemoved = delegate { };
			WillRemoveItems = delegate { };
			// Children are relinked here because deserialization does not pass through
			// InsertRange.
			foreach (var item in Items) {
				item.Parent = this;
			}
		}
	}
}
