/*
 * Searches a tree of form items depth first. A CompositeItem is an inner node that enumerates its
 * children. FindRecursive collects matching items at any depth in pre-order, and FindLeaves keeps
 * only the non-composite ones from that result. FindLeaf and FindSelectedItems are shortcuts built
 * on FindLeaves. FindOnScreen walks only visible items and descends only into GroupItem nodes.
 */
using System.Collections.Generic;
using System.Linq;

namespace AppCore.InputForm
{
    public static class ItemSearchExtensions
    {
        public delegate bool ItemSelector(FormItem item);

        public static List<SelectableItem> FindSelectedItems(this CompositeItem item)
        {
            var selection = item.FindLeaves(IsSelectedItem);

            return selection.Cast<SelectableItem>().ToList();
        }

        public static FormItem FindLeaf(this CompositeItem item, ItemSelector selector)
        {
            return item.FindLeaves(selector).FirstOrDefault();
        }

        /// <summary>
        /// A composite that matches the selector is still dropped, so only matching items without
        /// children are returned.
        /// </summary>
        public static List<FormItem> FindLeaves(this IEnumerable<FormItem> item, ItemSelector leafSelector, ItemSelector nodeIgnorer = null)
        {
            return item.FindRecursive(leafSelector, nodeIgnorer).Where(i => !(i is CompositeItem)).ToList();
        }

        public static List<FormItem> FindRecursive(this IEnumerable<FormItem> item, ItemSelector selector, ItemSelector nodeIgnorer = null)
        {
            var results = new List<FormItem>();
            foreach (var entry in item)
            {
                // An ignored node is skipped together with its whole subtree. The ignorer applies
                // only at this level, because the recursive call below does not pass it on.
                if(nodeIgnorer != null && nodeIgnorer(entry))
                {
                    continue;
                }
                if (selector(entry))
                {
                    results.Add(entry);
                }
                if (entry is CompositeItem)
                {
                    // A node is added before its children, so results come in pre-order.
                    results.AddRange((entry as CompositeItem).FindRecursive(selector));
                }
            }
            return results;
        }

        public static List<FormItem> FindOnScreen(this IEnumerable<FormItem> item, ItemSelector selector)
        {
            var results = new List<FormItem>();
            foreach (var entry in item)
            {
                // A hidden item hides its whole subtree from the search.
                if (!entry.Visible)
                {
                    continue;
                }
                if (selector(entry))
                {
                    results.Add(entry);
                }
                if (entry is GroupItem)
                {
                    results.AddRange((entry as GroupItem).FindOnScreen(selector));
                }
            }
            return results;
        }

        private static bool IsSelectedItem(FormItem item)
        {
             // Items that are not selectable give false, and so does null.
             return (item as SelectableItem)?.Selected == true;
        }

    }
}
