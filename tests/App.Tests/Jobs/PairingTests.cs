/*
 * Pairs a fresh, non-demo app session with a test dispatcher server through the pairing screen. A
 * malformed TAN and a wrong TAN are refused first, then the right TAN pairs. The test then checks
 * that the master data arrived, that a comment documentation uploads with the paired phone as
 * sender and the desktop as receiver, that queued master data raises a notice, and that the
 * pairing survives a restart.
 */
using System;
using Android.StandIn;
using Xunit;

namespace App.Tests.Jobs
{
    [Collection("SharedApp")]
    public class PairingTests
    {
        [Fact]
        public void WrongTanIsRefusedRightTanPairsGetsMasterDataUploadsNotifiesNewDataAndStaysPairedAfterRestart()
        {
            // The dispatcher is disposed only after the app session, so the server stays reachable
            // for everything the session does.
            using (var dispatcher = new TestDispatcher())
            {
                var server = dispatcher.Server;
                using (var app = new AppSession(demo: false))
                {
                    // This value is refused on the pairing screen itself, with the wrong-TAN
                    // message shown.
                    app.Pair(3000000000);
                    Assert.Contains("Fehlerhafte TAN, bitte erneut eingeben.", app.Screen);
                    // The TAN entered here is always different from the server's, whichever of the
                    // two values the server holds.
                    app.Do("enter TAN = " + (server.Tan == 111111 ? 222222 : 111111));
                    app.Do("tap Kopplung starten");
                    app.WaitFor("Kopplung fehlgeschlagen. Bitte die TAN überprüfen.");
                    // A failed pairing must not register a phone with the server.
                    Assert.Empty(server.Phones);

                    app.Do("enter TAN = " + server.Tan);
                    app.Do("tap Kopplung starten");
                    app.WaitFor("== MainActivity: Dokumentationen");
                    Assert.Single(server.Phones);

                    // The farms and animals come from the master data the dispatcher queued at pairing.
                    app.Do("tap Neu");
                    // The farm list shows the two farms from the dispatcher's master data, which
                    // means the pairing loaded it.
                    Assert.Contains("Betriebe | Hof Berger, Hof Leitner", app.Screen);
                    app.Do("tap Kommentar");
                    app.Do("tap Tier");
                    app.Do("tap 105");
                    app.Do("tap Kommentar");
                    app.Do("tap Tier unruhig");
                    app.Do("tap Senden");
                    Emulator.WaitFor(() => server.Uploads.Count > 0, TimeSpan.FromSeconds(15));
                    var upload = Assert.Single(server.Uploads);
                    Assert.Equal("TierKomDokumentation", upload.ContentId);
                    Assert.Equal(server.Phones[0], upload.SenderId);
                    // The upload is addressed only to the desktop the phone was paired with.
                    Assert.Equal(new[] { server.DesktopId }, upload.ReceiverIds);
                    Assert.Contains("\"Id_Bez_Kom\":111", upload.Content);

                    // Queuing the master data again makes the app load it and show the notice.
                    server.QueueManagementData(server.ManagementDataJson);
                    app.WaitFor("Neue Stammdaten geladen");

                    app.Restart();
                    app.WaitFor("== MainActivity: Dokumentationen");
                    // After a restart the app goes straight to the main menu, without the pairing
                    // screen.
                    Assert.DoesNotContain("Kopplung", app.Screen);
                }
            }
        }
    }
}
