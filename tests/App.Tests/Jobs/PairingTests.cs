using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Android.StandIn;
using Dispatcher;
using Xunit;

namespace App.Tests.Jobs
{
    [Collection("SharedApp")]
    public class PairingTests
    {
        [Fact]
        public void WrongTanIsRefusedRightTanPairsGetsMasterDataUploadsNotifiesNewDataAndStaysPairedAfterRestart()
        {
            var data = File.ReadAllText(Path.Combine(Emulator.BaseDirectory, "assets", "test-data.json"));
            var server = DispatcherServer.Start(0, data);
            Environment.SetEnvironmentVariable("STAGING_DISPATCHER_URL", server.BaseAddress);
            try
            {
                using (var app = new AppSession(demo: false))
                {
                    app.Do("tap Ich habe");
                    app.Do("tap Weiter");
                    app.WaitFor("[Kopplung starten]");
                    app.Do("refresh");
                    app.Do("tap Testdrehscheibe");
                    app.Do("enter TAN = 3000000000");
                    app.Do("tap Kopplung starten");
                    Assert.Contains("Fehlerhafte TAN, bitte erneut eingeben.", app.Screen);
                    app.Do("enter TAN = " + (server.Tan == 111111 ? 222222 : 111111));
                    app.Do("tap Kopplung starten");
                    app.WaitFor("Kopplung fehlgeschlagen. Bitte die TAN überprüfen.");
                    Assert.Empty(server.Phones);

                    app.Do("enter TAN = " + server.Tan);
                    app.Do("tap Kopplung starten");
                    app.WaitFor("== MainActivity: Dokumentationen");
                    Assert.Single(server.Phones);

                    // The farms and animals come from the master data the dispatcher queued at pairing.
                    app.Do("tap Neu");
                    Assert.Contains("Betriebe | Hof Berger, Hof Leitner", app.Screen);
                    app.Do("tap Kommentar");
                    app.Do("tap Tier");
                    app.Do("tap 105");
                    app.Do("tap Kommentar");
                    app.Do("tap Tier unruhig");
                    app.Do("tap Senden");
                    var watch = Stopwatch.StartNew();
                    while (server.Uploads.Count == 0 && watch.Elapsed < TimeSpan.FromSeconds(15))
                        Thread.Sleep(200);
                    var upload = Assert.Single(server.Uploads);
                    Assert.Equal("TierKomDokumentation", upload.ContentId);
                    Assert.Equal(server.Phones[0], upload.SenderId);
                    Assert.Equal(new[] { server.DesktopId }, upload.ReceiverIds);
                    Assert.Contains("\"Id_Bez_Kom\":111", upload.Content);

                    server.QueueManagementData(data);
                    app.WaitFor("Neue Stammdaten geladen");

                    app.Restart();
                    app.WaitFor("== MainActivity: Dokumentationen");
                    Assert.DoesNotContain("Kopplung", app.Screen);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("STAGING_DISPATCHER_URL", null);
                server.Stop();
            }
        }
    }
}
