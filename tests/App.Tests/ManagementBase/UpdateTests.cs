/*
 * Starts a test dispatcher with a small JSON payload and a non-demo app session, pairs the app
 * using the dispatcher's TAN, then waits for the master data import error text on screen.
 */
using System;
using App.Tests.Jobs;
using Xunit;

namespace App.Tests.Management
{
    [Collection("SharedApp")]
    public class UpdateTests
    {
        [Fact]
        public void MasterDataThatCannotBeImportedShowsTheImportErrorOnThePairingScreen()
        {
            using (var dispatcher = new TestDispatcher("{\"Betriebe\": 5}"))
            using (var app = new AppSession(demo: false))
            {
                app.Pair(dispatcher.Server.Tan);
                app.WaitFor("- Fehler beim Import der Stammdaten");
            }
        }
    }
}
