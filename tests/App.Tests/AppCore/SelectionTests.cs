/*
 * Exercises the input form's selection items: one toggleable option, a single-choice list and a
 * multi-choice list. Options builds lists of plain SelectableItems, and Option finds a leaf by
 * name inside a built composite, so taps reach the instances the composite actually holds. The
 * tests that open a form first give SharedApp.Screen a fresh root form. The screen is shared
 * across the collection, and a selection closing is checked by the current form's name going back
 * to "root".
 */
using System.Collections.Generic;
using System.Linq;
using AppCore;
using AppCore.InputForm;
using Xunit;

namespace App.Tests.AppCore
{
    [Collection("SharedApp")]
    public class SelectionTests
    {
        /// <summary>
        /// Passes each name as both constructor arguments, so an option's name and its second value
        /// are the same string. The Select calls below pass names for this reason.
        /// </summary>
        static List<FormItem> Options(params string[] names) =>
            names.Select(n => (FormItem)new SelectableItem(n, n)).ToList();

        /// <summary>
        /// The cast throws if the matching leaf is not a SelectableItem.
        /// </summary>
        static SelectableItem Option(CompositeItem form, string name) =>
            (SelectableItem)form.FindLeaf(i => i.Name == name);

        [Fact]
        public void TappingASelectableItemTogglesItAndReportsEachChangeOnce()
        {
            var item = new SelectableItem("a");
            var changes = 0;
            item.SelectionChanged += _ => changes++;
            // The item is its own sender. The first tap selects it and the second deselects it,
            // and each tap raises SelectionChanged once, so changes ends at 2.
            item.Tapped(item);
            item.Tapped(item);
            Assert.False(item.Selected);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void SingleSelectionStartsWithTheFirstOptionOrTheOnlyPreselectedOne()
        {
            // With nothing preselected, the first option becomes the current selection.
            Assert.Equal("a", new SingleSelectionItem("s", Options("a", "b")).CurrentSelection.Name);
            var options = Options("a", "b", "c");
            ((SelectableItem)options[2]).Selected = true;
            // Only "c" was selected before construction, so it wins over the first option and also
            // becomes the summary.
            var single = new SingleSelectionItem("s", options);
            Assert.Equal("c", single.CurrentSelection.Name);
            Assert.Equal("c", single.Summary);
        }

        [Fact]
        public void SingleSelectionKeepsOneOptionSelectedAndNamesItInTheSummary()
        {
            var chosen = new List<string>();
            // The callback records each reported choice, so the test can count how often a choice
            // is reported.
            var single = new SingleSelectionItem("s", Options("a", "b"), s => chosen.Add(s.Name));
            // Moves the choice from the default "a" to "b", leaving exactly one option selected.
            Option(single, "b").Tapped(Option(single, "b"));
            Assert.Equal(new[] { "b" }, single.FindSelectedItems().Select(s => s.Name));
            Assert.Equal("b", single.Summary);
            Assert.Equal(new[] { "b" }, chosen);
            // Tapping the chosen option again keeps it chosen.
            Option(single, "b").Tapped(Option(single, "b"));
            // The repeated tap neither deselects "b" nor reports it again, so chosen still holds
            // one entry.
            Assert.Equal(new[] { "b" }, single.FindSelectedItems().Select(s => s.Name));
            Assert.Equal(new[] { "b" }, chosen);
        }

        [Fact]
        public void SingleSelectionSelectsByEqualDataAndUsesTheCustomSummary()
        {
            var single = new SingleSelectionItem("s", Options("a", "b"));
            single.CustomSummary = s => "<" + s.Name + ">";
            // Builds a separate string instance equal to "b", so the option is found by equal
            // value, not by the same reference.
            single.Select(new string('b', 1));
            Assert.Equal("<b>", single.Summary);
            // After Clear there is no current selection, and the summary is the empty string
            // rather than null.
            single.Clear();
            Assert.Null(single.CurrentSelection);
            Assert.Equal("", single.Summary);
        }

        [Fact]
        public void SingleSelectionClosesWhenAnOptionIsTapped()
        {
            // A fresh root form, so that the later check of the form's name shows this selection
            // was closed.
            SharedApp.Screen = new Screen(new Form("root"));
            var single = new SingleSelectionItem("s", Options("a", "b"));
            SharedApp.Screen.Form.Open(single);
            // One tap both selects the option and closes the opened selection form.
            Option(single, "b").Tapped(Option(single, "b"));
            Assert.Equal("root", SharedApp.Screen.Form.Name);
            Assert.Equal("b", single.CurrentSelection.Name);
        }

        [Fact]
        public void MultiSelectionReportsAddedAndRemovedOptions()
        {
            var multi = new MultiSelectionItem("m", Options("a", "b"));
            var events = new List<string>();
            multi.SelectionAdded += s => events.Add("+" + s.Name);
            multi.SelectionRemoved += s => events.Add("-" + s.Name);
            multi.Select("a");
            multi.Select("b");
            multi.Deselect("a");
            // Each Select or Deselect raises exactly one event, in call order.
            Assert.Equal(new[] { "+a", "+b", "-a" }, events);
            Assert.Equal(new[] { "b" }, multi.CurrentSelection.Select(s => s.Name));
        }

        [Fact]
        public void MultiSelectionKeepsTheChoiceOnOkAndSummarizesIt()
        {
            SharedApp.Screen = new Screen(new Form("root"));
            // With autoSummary the summary is built from the selected names joined by ", ".
            var multi = new MultiSelectionItem("m", Options("a", "b", "c"), autoSummary: true);
            SharedApp.Screen.Form.Open(multi);
            multi.Select("a");
            multi.Select("c");
            // The first form action item is the OK action. Tapping it keeps the choice and closes
            // the form.
            multi.FormActionItems[0].Tapped();
            Assert.Equal("root", SharedApp.Screen.Form.Name);
            Assert.Equal("a, c", multi.Summary);
        }

        [Fact]
        public void MultiSelectionLeftWithoutOkRestoresTheFormerChoice()
        {
            SharedApp.Screen = new Screen(new Form("root"));
            var multi = new MultiSelectionItem("m", Options("a", "b"), autoSummary: true);
            // "a" is chosen before the form opens, so it is the choice that must come back.
            multi.Select("a");
            SharedApp.Screen.Form.Open(multi);
            multi.Deselect("a");
            multi.Select("b");
            // Closing without OK drops the changes made while the form was open.
            multi.Close();
            Assert.Equal(new[] { "a" }, multi.CurrentSelection.Select(s => s.Name));
            Assert.Equal("a", multi.Summary);
        }
    }
}
