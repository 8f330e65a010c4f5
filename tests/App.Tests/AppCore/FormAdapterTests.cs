/*
 * Tests check how FormAdapter turns a Form into list rows, comparing each row's view type as the
 * position of a type key in FormItem.ViewTypes. A group expands to its headline, a marginal row
 * for each non-empty header or footer, and its visible entries. Invisible items and groups give no
 * row. The adapter follows inserts and removals in the form and its groups until Cleanup. A
 * FilterableForm's Filter drops rows whose name and summary lack the text.
 */
using System.Linq;
using AppCore.InputForm;
using BraroNia.Droid.InputForm;
using Xunit;

namespace App.Tests.AppCore
{
    public class FormAdapterTests
    {
        /// <summary>
        /// The key is the type's full name plus a suffix, so the TextItem("t", false) row is looked
        /// up as the "Single" variant.
        /// </summary>
        static int Type<T>(string suffix = "") => FormItem.ViewTypes.IndexOf(typeof(T) + suffix);

        /// <summary>
        /// Lists GetItemViewType for positions 0 to Count - 1.
        /// </summary>
        static int[] Rows(FormAdapter adapter) =>
            Enumerable.Range(0, adapter.Count).Select(adapter.GetItemViewType).ToArray();

        [Fact]
        public void AGroupShowsItsHeadlineHeaderEntriesAndFooter()
        {
            var form = new Form("F");
            var group = new GroupItem("G") { Header = "note", Footer = "hint" };
            group.Add(new TextItem("t", false));
            form.AddAll(new ButtonItem("b"), group);
            var adapter = new FormAdapter(form, null);
            // Trace: button, then for G the headline, marginal "note", the text row and marginal
            // "hint", which is 5 rows.
            Assert.Equal(new[] { Type<ButtonItem>(), Type<HeadlineItem>(), Type<MarginalItem>(), Type<TextItem>("Single"), Type<MarginalItem>() }, Rows(adapter));
        }

        [Fact]
        public void ATabOfASegmentFormHasNoHeadline()
        {
            var form = new SegmentForm("F");
            var tab = new TightGroup("Tab");
            tab.Add(new ButtonItem("b"));
            form.Add(tab);
            // A tab of a SegmentForm contributes only its entries, here the single button.
            Assert.Equal(new[] { Type<ButtonItem>() }, Rows(new FormAdapter(form, null)));
        }

        [Fact]
        public void EmptyHeaderAndFooterHaveNoRow()
        {
            var form = new Form("F");
            var group = new GroupItem("G");
            group.Add(new ButtonItem("b"));
            form.Add(group);
            Assert.Equal(new[] { Type<HeadlineItem>(), Type<ButtonItem>() }, Rows(new FormAdapter(form, null)));
            group.Header = "note";
            // A new adapter is built, so only the row count after the header change is checked:
            // headline, note, button.
            Assert.Equal(3, new FormAdapter(form, null).Count);
        }

        [Fact]
        public void InvisibleItemsAndGroupsHaveNoRow()
        {
            var form = new Form("F");
            var group = new GroupItem("G");
            var hidden = new ButtonItem("hidden") { Visible = false };
            group.AddAll(new ButtonItem("b"), hidden);
            form.AddAll(group, new LabelItem("l", "x"));
            var adapter = new FormAdapter(form, null);
            Assert.Equal(new[] { Type<HeadlineItem>(), Type<ButtonItem>(), Type<LabelItem>() }, Rows(adapter));
            group.Visible = false;
            // The test tells the adapter through HierarchyChanged; it does not rely on the Visible
            // setter alone.
            form.HierarchyChanged();
            Assert.Equal(new[] { Type<LabelItem>() }, Rows(adapter));
        }

        [Fact]
        public void InsertsAndRemovesInTheFormAndItsGroupsUpdateTheRows()
        {
            var form = new Form("F");
            var adapter = new FormAdapter(form, null);
            var group = new GroupItem("G");
            form.Add(group);
            // An empty group still has its headline row.
            Assert.Equal(1, adapter.Count);
            group.AddAll(new ButtonItem("a"), new ButtonItem("b"));
            Assert.Equal(3, adapter.Count);
            group.RemoveAt(0);
            Assert.Equal(2, adapter.Count);
            form.Insert(0, new LabelItem("l", "x"));
            // Insert at 0 puts the label first; the group shows its headline and b, since a was
            // removed.
            Assert.Equal(new[] { Type<LabelItem>(), Type<HeadlineItem>(), Type<ButtonItem>() }, Rows(adapter));
            form.Remove(group);
            group.Add(new ButtonItem("c"));
            // After the group leaves the form, adding to it no longer reaches the adapter; only
            // the label remains.
            Assert.Equal(1, adapter.Count);
        }

        [Fact]
        public void CleanupStopsFollowingTheForm()
        {
            var form = new Form("F");
            var adapter = new FormAdapter(form, null);
            adapter.Cleanup();
            form.Add(new ButtonItem("b"));
            // Cleanup before any change, so the later Add must leave Count at 0.
            Assert.Equal(0, adapter.Count);
        }

        [Fact]
        public void TheFilterHidesRowsWhoseNameAndSummaryLackTheText()
        {
            var form = new FilterableForm("F");
            var group = new GroupItem("G");
            group.Add(new LabelItem("Annabell", "x"));
            form.AddAll(new LabelItem("Anna", "x"), new LabelItem("Berta", "y"), new LabelItem("Cora", "ANNEX"), group);
            var adapter = new FormAdapter(form, null);
            // Matching ignores case: Anna by name, Cora by summary "ANNEX", Annabell inside the
            // group; Berta drops. Rows are then Anna, Cora, headline G and Annabell, which is 4;
            // an empty filter restores Berta, giving 5.
            form.Filter = "ann";
            Assert.Equal(new[] { "Anna", "Cora", "Annabell" }, form.FindOnScreen(i => !(i is GroupItem)).Select(i => i.Name));
            Assert.Equal(4, adapter.Count);
            form.Filter = "";
            Assert.Equal(5, adapter.Count);
        }
    }
}
