using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Runtime;
using Android.StandIn;
using Android.Views;
using Android.Widget;
using AppCore;
using AppCore.Droid;
using AppCore.InputForm;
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
        public class TestApp : ZaldetorApp
        {
            public TestApp(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public override string HockeyAppId => "";
        }

        readonly string dataDir = Path.Combine(Path.GetTempPath(), "appcore-tests-" + Guid.NewGuid());
        readonly Form details = new Form("Details");
        int added;

        public AndroidScreenTests()
        {
            Emulator.AppDataDir = dataDir;
            Emulator.Boot(typeof(TestApp));
            var start = new Form("Start");
            start.FormActionItems.Add(new ActionItem("Neu", () => added++));
            start.AddAll(new LabelItem("Info", "Text"), details);
            Emulator.Run(() =>
            {
                SharedApp.Screen.Replace(null, start);
                SharedApp.Screen.Replace(null, new Form("Settings"));
                SharedApp.Screen.SwitchTo(0);
                SharedApp.Context.StartActivity(typeof(MainActivity));
            });
            Emulator.WaitIdle();
        }

        public void Dispose()
        {
            var errors = Emulator.Errors;
            Emulator.Shutdown();
            Directory.Delete(dataDir, true);
            Assert.Empty(errors);
        }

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
            Assert.Equal(1, added);
        }

        [Fact]
        public void TappingAFormRowOpensItAndBackClosesIt()
        {
            Emulator.Run(() => Emulator.CurrentActivity.FindViewById<ListView>(Resource.Id.formListContent).GetChildAt(1).PerformClick());
            Emulator.WaitIdle();
            Assert.Same(details, SharedApp.Screen.Form);
            Assert.True(Emulator.Run(() => details.Fragment.View.Parent == Emulator.CurrentActivity.FindViewById(Resource.Id.content_frame)));
            Assert.Equal("Details", Emulator.Run(() => Emulator.CurrentActivity.ActionBar.Title));
            Emulator.Back();
            Emulator.WaitIdle();
            Assert.Equal(new[] { "Info", "Details" }, Rows(Resource.Id.content_frame));
        }

        [Fact]
        public void AMenuRowSwitchesTheRoot()
        {
            Emulator.Run(() => Emulator.CurrentActivity.FindViewById<ViewGroup>(Resource.Id.menu_frame).FindViewById<ListView>(Resource.Id.formListContent).GetChildAt(1).PerformClick());
            Emulator.WaitIdle();
            Assert.Equal("Settings", SharedApp.Screen.Form.Name);
            Assert.Equal("Settings", Emulator.Run(() => Emulator.CurrentActivity.ActionBar.Title));
        }

        [Fact]
        public async Task AnAlertFromAnotherThreadIsConfirmedByItsPositiveButton()
        {
            var dialog = SharedApp.Screen.ShowAlertMessage("Frage", "Weiter?", "Ja", "Nein");
            var alert = (Android.App.AlertDialog)Emulator.Dialogs.Single();
            Emulator.Run(() => alert.GetButton((int)Android.Content.DialogButtonType.Positive).PerformClick());
            Assert.True(await dialog.Confirmed().WaitAsync(TimeSpan.FromSeconds(5)));
            Emulator.WaitIdle();
            Assert.Empty(Emulator.Dialogs);
        }
    }
}
