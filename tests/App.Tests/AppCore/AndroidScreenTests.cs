using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Runtime;
using Android.StandIn;
using Android.Views;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using AppCore;
using AppCore.Droid;
using AppCore.InputForm;
using PerpetualEngine.Location;
using Xunit;

namespace App.Tests.AppCore
{
    /// <summary>
    /// AppCore's main screen on the Android stand-in: the top form in the content frame, the menu in
    /// the drawer.
    /// </summary>
    [Collection("SharedApp")]
    public class AndroidScreenTests : IDisposable
    {
        /// <summary>
        /// Emulator.Boot is given this type, and the (IntPtr, JniHandleOwnership) constructor is
        /// the form Android bindings use to wrap an existing Java object.
        /// </summary>
        public class TestApp : ZaldetorApp
        {
            public TestApp(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public override string HockeyAppId => "";
        }

        /// <summary>
        /// xUnit makes a new instance per test, so each test has its own folder; AWatchedFile… and
        /// ACrash… write into it, and Dispose deletes it.
        /// </summary>
        readonly string dataDir = Path.Combine(Path.GetTempPath(), "appcore-tests-" + Guid.NewGuid());
        readonly Form details = new Form("Details");
        /// <summary>
        /// Counts runs of the "Neu" action; TheFirstFormActionIsTheToolbarButton expects exactly 1
        /// after one click.
        /// </summary>
        int added;

        public AndroidScreenTests()
        {
            // Set before Boot, so the booted app works in this test's folder; the crash test
            // expects a files subfolder under it.
            Emulator.AppDataDir = dataDir;
            Emulator.Boot(typeof(TestApp));
            // The refresh always fails, so AFailedRefreshStopsTheSpinner can check that the
            // spinner is reset after an error.
            var start = new Form("Start") { OnRefresh = () => Task.FromException<string>(new Exception("offline")) };
            start.FormActionItems.Add(new ActionItem("Neu", () => added++));
            // Row order is Info then Details, so row index 1 is the details form that
            // TappingAFormRowOpensItAndBackClosesIt clicks.
            start.AddAll(new LabelItem("Info", "Text"), details);
            Emulator.Run(() =>
            {
                // With no old root, each Replace is expected to add a root, giving the menu order
                // Start, Settings; SwitchTo(0) then makes Start the top form.
                SharedApp.Screen.Replace(null, start);
                SharedApp.Screen.Replace(null, new Form("Settings"));
                SharedApp.Screen.SwitchTo(0);
                SharedApp.Context.StartActivity(typeof(MainActivity));
            });
            Emulator.WaitIdle();
        }

        /// <summary>
        /// Errors are read before Shutdown, and the assertion comes last, so a failing test still
        /// shuts down and removes its folder.
        /// </summary>
        public void Dispose()
        {
            var errors = Emulator.Errors;
            Emulator.Shutdown();
            Directory.Delete(dataDir, true);
            Assert.Empty(errors);
        }

        /// <summary>
        /// Reads the titles of the ListView's child views, that is the rows laid out on screen, not
        /// the adapter's count.
        /// </summary>
        static string[] Rows(int frameId) => Emulator.Run(() =>
        {
            var list = Emulator.CurrentActivity.FindViewById<ViewGroup>(frameId).FindViewById<ListView>(Resource.Id.formListContent);
            return Enumerable.Range(0, list.ChildCount)
                .Select(i => list.GetChildAt(i).FindViewById<TextView>(Resource.Id.item_title).Text).ToArray();
        });

        [Fact]
        public void TheTopFormFillsTheContentFrameAndTheRootsTheMenu()
        {
            Assert.IsType<MainActivity>(Emulator.CurrentActivity);
            Assert.Equal(new[] { "Info", "Details" }, Rows(Resource.Id.content_frame));
            Assert.Equal(new[] { "Start", "Settings" }, Rows(Resource.Id.menu_frame));
            Assert.Equal("Start", Emulator.Run(() => Emulator.CurrentActivity.ActionBar.Title));
        }

        [Fact]
        public void TheFirstFormActionIsTheToolbarButton()
        {
            Emulator.Run(() =>
            {
                var button = Emulator.CurrentActivity.FindViewById<ToolbarButton>(Resource.Id.mainFormAction);
                Assert.Equal("Neu", button.Text);
                button.PerformClick();
            });
            // Checked without WaitIdle, so the click must run the action before Emulator.Run
            // returns.
            Assert.Equal(1, added);
        }

        [Fact]
        public void TappingAFormRowOpensItAndBackClosesIt()
        {
            // Clicks row 1 (Details) of the form list; back then closes details and the Start rows
            // return.
            Emulator.Run(() => Emulator.CurrentActivity.FindViewById<ListView>(Resource.Id.formListContent).GetChildAt(1).PerformClick());
            Emulator.WaitIdle();
            Assert.Same(details, SharedApp.Screen.Form);
            // The opened form's fragment view must be hosted directly in content_frame, not merely
            // exist.
            Assert.True(Emulator.Run(() => details.Fragment.View.Parent == Emulator.CurrentActivity.FindViewById(Resource.Id.content_frame)));
            Assert.Equal("Details", Emulator.Run(() => Emulator.CurrentActivity.ActionBar.Title));
            Emulator.Back();
            Emulator.WaitIdle();
            Assert.Equal(new[] { "Info", "Details" }, Rows(Resource.Id.content_frame));
        }

        [Fact]
        public void AMenuRowSwitchesTheRoot()
        {
            // Menu row 1 is the Settings root.
            Emulator.Run(() => Emulator.CurrentActivity.FindViewById<ViewGroup>(Resource.Id.menu_frame).FindViewById<ListView>(Resource.Id.formListContent).GetChildAt(1).PerformClick());
            Emulator.WaitIdle();
            Assert.Equal("Settings", SharedApp.Screen.Form.Name);
            Assert.Equal("Settings", Emulator.Run(() => Emulator.CurrentActivity.ActionBar.Title));
        }

        [Fact]
        public void AFailedRefreshStopsTheSpinner()
        {
            var refresher = Emulator.Run(() => Emulator.CurrentActivity.FindViewById<ViewGroup>(Resource.Id.content_frame).FindViewById<SwipeRefreshLayout>(Resource.Id.refreshContainer));
            // The pull calls OnRefresh, whose task faults with "offline"; after idle the spinner
            // must be off.
            Emulator.PullToRefresh(refresher);
            Emulator.WaitIdle();
            Assert.False(Emulator.Run(() => refresher.Refreshing));
        }

        [Fact]
        public void ARowViewServesTheNextItemItIsBoundToAndLeavesItsTextsToTheReader() => Emulator.Run(() =>
        {
            var inflater = LayoutInflater.From(Emulator.CurrentActivity);
            var dates = new DoubleDateItem("Von", new DateTime(2026, 1, 1), "Bis", new DateTime(2026, 1, 2));
            // The same connector is bound to a second item, as a recycled row would be, and must
            // show the second item's values (its first date, February 1). The expected text is
            // formatted with ToShortDateString, so it follows the current culture.
            var row = dates.CreateViewConnector(inflater, null);
            row.Bind(dates);
            row.Bind(new DoubleDateItem("Von", new DateTime(2026, 2, 1), "Bis", new DateTime(2026, 2, 2)));
            Assert.Equal(new DateTime(2026, 2, 1).ToShortDateString(), row.View.FindViewById<TextView>(Resource.Id.item_date_text2).Text);

            // After a headline with empty text, rebinding to one with text must leave the name
            // view's MaxHeight at int.MaxValue, i.e. uncapped.
            var space = new HeadlineItem("");
            row = space.CreateViewConnector(inflater, null);
            row.Bind(space);
            row.Bind(new HeadlineItem("Kälber"));
            Assert.Equal(int.MaxValue, row.View.FindViewById<TextView>(Resource.Id.name).MaxHeight);

            var label = new LabelItem("Info", "Text");
            row = label.CreateViewConnector(inflater, null);
            row.Bind(label);
            // With no ContentDescription, Android accessibility reads the row's texts instead.
            Assert.Null(row.View.ContentDescription);
        });

        [Fact]
        public void TheLocationStartedAgainAfterAStopReportsEachPositionOnce()
        {
            // Granted up front so LocationManager can start updates.
            Emulator.GrantedPermissions.Add(Android.Manifest.Permission.AccessFineLocation);
            var positions = 0;
            LocationManager.LocationChangedDelegate count = _ => positions++;
            LocationManager.OnPositionChanged += count;
            try
            {
                // Start is called twice; the single position below must still count once.
                Emulator.Run(() => { LocationManager.UseLocationManager(Emulator.CurrentActivity); LocationManager.Start(); LocationManager.Start(); });
                // SetLocation runs on the test thread, and the stub posts LocationUpdated to the
                // SynchronizationContext captured when updates started, so WaitIdle comes before
                // the count is checked.
                SimpleLocationManager.SetLocation(52.1, 7.6);
                Emulator.WaitIdle();
                Assert.Equal(1, positions);
                // After Stop and Start, the next position must count exactly once more, giving 2.
                Emulator.Run(() => { LocationManager.Stop(); LocationManager.Start(); });
                SimpleLocationManager.SetLocation(52.2, 7.6);
                Emulator.WaitIdle();
                Assert.Equal(2, positions);
            }
            finally
            {
                // LocationManager's event is static, so the handler is removed even on failure, to
                // keep it from counting in later tests.
                LocationManager.OnPositionChanged -= count;
            }
        }

        [Fact]
        public void NavigationToAnAddressSendsItWhole()
        {
            // Space and '&' must be escaped: "Hauptstr. 5 & 7" becomes "Hauptstr.%205%20%26%207",
            // so '&' does not split the query.
            var item = new LaunchNavigationItem("Hof") { Address = "Hauptstr. 5 & 7" };
            Emulator.Run(() => item.Tapped());
            Assert.Equal("http://maps.google.com/maps?q=Hauptstr.%205%20%26%207&mode=c", Emulator.Intents.Last().Data.ToString());
        }

        [Fact]
        public void AWatchedFileDeletedAndCreatedAgainIsReportedAgain()
        {
            var folder = Directory.CreateDirectory(Path.Combine(dataDir, "watched")).FullName;
            var file = Path.Combine(folder, "a.txt");
            // 50 is the watcher's polling interval argument.
            var watcher = new global::AppCore.Util.FileSystemWatcher(folder, 50);
            var reported = new List<string>();
            watcher.FilesChanged += files => reported.AddRange(files.Select(Path.GetFileName));
            watcher.StartWatching();
            try
            {
                // Waits for the first scan, so a.txt is seen as new rather than as part of the
                // starting state.
                Assert.True(Emulator.WaitFor(() => watcher.CurrentFiles != null, TimeSpan.FromSeconds(5)));
                File.WriteAllText(file, "");
                Assert.True(Emulator.WaitFor(() => reported.Count == 1, TimeSpan.FromSeconds(5)));
                File.Delete(file);
                // Waits until the watcher has noticed the deletion; only then is the recreated
                // file a fresh addition to report.
                Assert.True(Emulator.WaitFor(() => watcher.CurrentFiles.Length == 0, TimeSpan.FromSeconds(5)));
                File.WriteAllText(file, "");
                Assert.True(Emulator.WaitFor(() => reported.Count == 2, TimeSpan.FromSeconds(5)));
                Assert.Equal(new[] { "a.txt", "a.txt" }, reported);
            }
            finally
            {
                watcher.StopWatching();
            }
        }

        [Fact]
        public void ACrashIsKeptAlsoWhereTheCrashFileWasLeftEmpty()
        {
            // An empty but existing CrashReports.json must not stop Save, and Load must still find
            // the crash.
            File.WriteAllText(Path.Combine(dataDir, "files", "CrashReports.json"), "");
            CrashStorage.Save(new Exception("crash"));
            Assert.NotNull(CrashStorage.Load(DateTimeOffset.Now));
        }

        [Fact]
        public void AnAlertWithoutAnActivityIsStillAnswered() => Emulator.Run(() =>
        {
            SharedApp.CurrentActivity = null;
            var dialog = new NativeDialog("Frage", "Weiter?", "Ja", null);
            dialog.Confirm();
            // Result blocks, so the task must already be complete once Confirm returns, even with
            // no activity to show a dialog.
            Assert.True(dialog.Confirmed().Result);
        });

        [Fact]
        public async Task AnAlertFromAnotherThreadIsConfirmedByItsPositiveButton()
        {
            // Called from the test thread, not inside Emulator.Run. Dialogs.Single is checked
            // without WaitIdle, so exactly one dialog must be up when the call returns.
            var dialog = SharedApp.Screen.ShowAlertMessage("Frage", "Weiter?", "Ja", "Nein");
            var alert = (Android.App.AlertDialog)Emulator.Dialogs.Single();
            Emulator.Run(() => alert.GetButton((int)Android.Content.DialogButtonType.Positive).PerformClick());
            // WaitAsync bounds the wait to 5 seconds, so the test fails rather than hangs if the
            // click never completes the task.
            Assert.True(await dialog.Confirmed().WaitAsync(TimeSpan.FromSeconds(5)));
            Emulator.WaitIdle();
            // After the click and idle, the alert must be dismissed.
            Assert.Empty(Emulator.Dialogs);
        }
    }
}
