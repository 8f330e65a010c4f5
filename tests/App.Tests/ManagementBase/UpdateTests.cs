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
            var server = Dispatcher.DispatcherServer.Start(0, "{\"Betriebe\": 5}");
            var url = Environment.GetEnvironmentVariable("STAGING_DISPATCHER_URL");
            Environment.SetEnvironmentVariable("STAGING_DISPATCHER_URL", server.BaseAddress);
            try
            {
                using (var app = new AppSession(demo: false))
                {
                    app.Do("tap Ich habe");
                    app.Do("tap Weiter");
                    app.WaitFor("Kopplung starten");
                    app.Do("refresh");
                    app.Do("tap Testdrehscheibe");
                    app.Do("enter TAN = " + server.Tan);
                    app.Do("tap Kopplung starten");
                    app.WaitFor("- Fehler beim Import der Stammdaten");
                    Assert.DoesNotContain("{0}", app.Screen);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("STAGING_DISPATCHER_URL", url);
                server.Stop();
            }
        }
    }
}
