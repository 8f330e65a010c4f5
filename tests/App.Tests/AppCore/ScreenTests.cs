/*
 * Tests cover the platform-free Screen: each root has a menu entry and its own history stack, and
 * Form.Open, Close and GoBack push and pop on it. Track logs each form's enter, exit, show and
 * hide, so tests can assert both which events fire and their order. NewScreen installs the screen
 * in the static SharedApp.Screen, hence the SharedApp collection shared with the Android tests. It
 * then clears the log, so only events after setup are compared.
 */
using System.Collections.Generic;
using System.Linq;
using AppCore;
using AppCore.InputForm;
using Xunit;

namespace App.Tests.AppCore
{
    [Collection("SharedApp")]
    public class ScreenTests
    {
        readonly List<string> log = new List<string>();

        /// <summary>
        /// Returns the form, so it can be tracked inline where it is created.
        /// </summary>
        Form Track(Form form)
        {
            form.Enter += () => log.Add("enter " + form.Name);
            form.Exit += () => log.Add("exit " + form.Name);
            form.Show += () => log.Add("show " + form.Name);
            form.Hide += () => log.Add("hide " + form.Name);
            return form;
        }

        Screen NewScreen(params Form[] roots)
        {
            foreach (var root in roots)
                Track(root);
            // Assigned before the log is cleared, so events raised while installing the screen are
            // dropped as well.
            SharedApp.Screen = new Screen(roots);
            log.Clear();
            return SharedApp.Screen;
        }

        [Fact]
        public void FirstRootIsShownAndEachRootHasAMenuEntry()
        {
            var screen = NewScreen(new Form("A"), new Form("B"));
            Assert.Equal("A", screen.Form.Name);
            Assert.True(screen.Form.IsShown);
            Assert.Equal(new[] { "A", "B" }, screen.Menu.Select(i => i.Name));
            Assert.True(((MenuItem)screen.Menu[0]).IsActive);
        }

        [Fact]
        public void OpenPushesTheChildOntoTheActiveHistory()
        {
            var screen = NewScreen(new Form("A"));
            var child = Track(new Form("child"));
            screen.Form.Open(child);
            Assert.Same(child, screen.Form);
            Assert.Equal("A > child", screen.History.ToString());
            // The root is only hidden, not exited; the child is entered and then shown.
            Assert.Equal(new[] { "hide A", "enter child", "show child" }, log);
            Assert.False(screen.GetRootForm("A").IsShown);
        }

        [Fact]
        public void CloseReturnsToTheParent()
        {
            var screen = NewScreen(new Form("A"));
            var child = Track(new Form("child"));
            screen.Form.Open(child);
            log.Clear();
            child.Close();
            Assert.Equal("A", screen.Form.Name);
            // A is shown again but not re-entered, since it never exited; the closed child leaves
            // every history.
            Assert.Equal(new[] { "hide child", "exit child", "show A" }, log);
            Assert.Null(screen.GetHistory(child));
        }

        [Fact]
        public void GoBackClosesTheTopForm()
        {
            var screen = NewScreen(new Form("A"));
            var child = new Form("child");
            screen.Form.Open(child);
            screen.Form.Open(new Form("grandchild"));
            // Only the top form is popped, one step per call.
            screen.GoBack();
            Assert.Same(child, screen.Form);
        }

        [Fact]
        public void OpeningFromAFormBelowTheTopExitsTheFormsAboveIt()
        {
            var screen = NewScreen(new Form("A"));
            var root = screen.Form;
            var first = Track(new Form("first"));
            root.Open(first);
            log.Clear();
            // Opening from a form below the top exits the forms above it first, so second replaces
            // first in the history.
            root.Open(new Form("second"));
            Assert.Equal("A > second", screen.History.ToString());
            Assert.Contains("exit first", log);
        }

        [Fact]
        public void SwitchingRootsKeepsEachHistory()
        {
            var screen = NewScreen(new Form("A"), new Form("B"));
            screen.Form.Open(new Form("child"));
            screen.SwitchTo("B");
            Assert.Equal("B", screen.Form.Name);
            Assert.True(((MenuItem)screen.Menu[1]).IsActive);
            Assert.False(((MenuItem)screen.Menu[0]).IsActive);
            screen.SwitchTo("A");
            // The child stays on A's history while B is active.
            Assert.Equal("A > child", screen.History.ToString());
        }

        [Fact]
        public void SwitchingToTheActiveRootPopsBackToIt()
        {
            var screen = NewScreen(new Form("A"), new Form("B"));
            var child = Track(new Form("child"));
            screen.Form.Open(child);
            screen.SwitchTo("A");
            Assert.Equal("A", screen.Form.Name);
            // Switching to the root that is already active pops its history.
            Assert.Contains("exit child", log);
        }

        [Fact]
        public void SwitchToRootPopsTheTargetHistory()
        {
            var screen = NewScreen(new Form("A"), new Form("B"));
            screen.Form.Open(new Form("child"));
            screen.SwitchTo("B");
            screen.SwitchToRoot("A");
            // Unlike SwitchTo, which keeps a root's history, SwitchToRoot pops the target's
            // history back to its root.
            Assert.Equal("A", screen.History.ToString());
        }

        [Fact]
        public void TappingAMenuEntrySwitchesToItsRoot()
        {
            var screen = NewScreen(new Form("A"), new Form("B"));
            ((MenuItem)screen.Menu[1]).Tapped();
            Assert.Equal("B", screen.Form.Name);
        }

        [Fact]
        public void ReplacingARootExitsItsStackAndKeepsTheMenuPosition()
        {
            var screen = NewScreen(new Form("A"), new Form("B"));
            var oldRoot = screen.Form;
            screen.Form.Open(Track(new Form("child")));
            log.Clear();
            var newRoot = Track(new Form("A2"));
            screen.Replace(oldRoot, newRoot);
            Assert.Same(newRoot, screen.Form);
            // A was already hidden under the child, so it only exits; the new root takes menu
            // position 0.
            Assert.Equal(new[] { "hide child", "exit child", "exit A", "enter A2", "show A2" }, log);
            Assert.Equal(new[] { "A2", "B" }, screen.Menu.Select(i => i.Name));
        }

        [Fact]
        public void AFormInNoHistoryIsOnlyTriedToClose()
        {
            var screen = NewScreen(new Form("A"));
            var loose = Track(new Form("loose"));
            // A form in no history has nothing to pop, so TryClose and Close raise no events and
            // the top form stays A.
            loose.TryClose();
            loose.Close();
            Assert.Empty(log);
            Assert.Equal("A", screen.Form.Name);
        }
    }
}
