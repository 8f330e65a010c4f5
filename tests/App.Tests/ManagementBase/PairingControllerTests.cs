/*
 * Runs the pairing controller against a locally started dispatcher server. A wrong TAN must not be
 * stored, and the right TAN's pairing is restored by a new controller into the dispatcher config.
 * Clearing removes it, and a pairing kept in the older SimpleStorage group is moved into the newer
 * store on restore.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using App.Tests.Jobs;
using BraroNia.Network;
using ManagementBase;
using Newtonsoft.Json;
using PerpetualEngine.Storage;
using Xunit;

namespace App.Tests.Management
{
    [Collection("SharedApp")]
    public class PairingControllerTests
    {
        static PairingController NewController() => new PairingController("Rind") { PairingPersistence = new PairingPersistence() };

        [Fact]
        public async Task APairingIsStoredOnlyWhenSetUpAndANewControllerRestoresItAlsoFromTheLegacyStore()
        {
            using (new AppSession(demo: false))
            {
                // The staging dispatcher URL is pointed at this local server for the duration of
                // the test. The previous value is put back in the finally block.
                var server = Dispatcher.DispatcherServer.Start(0, "{}");
                var url = Environment.GetEnvironmentVariable("STAGING_DISPATCHER_URL");
                Environment.SetEnvironmentVariable("STAGING_DISPATCHER_URL", server.BaseAddress);
                try
                {
                    DispatcherURL.DispatcherType = DispatcherURL.Option.staging;
                    var controller = NewController();
                    // This TAN always differs from the server's, so the pairing fails and nothing
                    // is stored.
                    Assert.False(await controller.SetupPairing(server.Tan == 100000 ? 100001 : 100000));
                    Assert.False(controller.HasStoredPairing);
                    Assert.True(await controller.SetupPairing(server.Tan));

                    // The config is cleared, so any values found below were written by
                    // RestorePairing.
                    DispatcherUser.AppDispatcherConfig = null;
                    var restored = NewController();
                    Assert.True(restored.HasStoredPairing);
                    restored.RestorePairing();
                    var config = DispatcherUser.AppDispatcherConfig;
                    var phone = server.Phones.Single();
                    Assert.Equal(phone, config.DeviceIdMyself);
                    // The phone's device id doubles as the user name, and the password must be
                    // non-empty.
                    Assert.Equal(phone.ToString(), config.Credentials.UserName);
                    Assert.False(string.IsNullOrEmpty(config.Credentials.Password));
                    Assert.Equal(server.DesktopId, config.DeviceIdRemoteSoftware);
                    Assert.Equal("Rind", config.Channel);
                    Assert.Equal(server.BaseAddress, config.DispatcherBaseAddress);

                    restored.ClearPairing();
                    Assert.False(restored.HasStoredPairing);
                    Assert.Null(DispatcherUser.AppDispatcherConfig);

                    // An older version kept the pairing in SimpleStorage; restoring moves it to the password store.
                    var legacy = new Pairing { InitiandId = DispatcherSettings.PreSharedMobile().DeviceId, InitiatorId = server.DesktopId, Password = "pw" };
                    SimpleStorage.EditGroup("Kopplung").Put("pairing", JsonConvert.SerializeObject(legacy));
                    Assert.True(restored.HasStoredPairing);
                    restored.RestorePairing();
                    // The channel comes from the legacy pairing, not from the controller's "Rind".
                    Assert.Equal("myDemoAppId", DispatcherUser.AppDispatcherConfig.Channel);
                    Assert.False(SimpleStorage.EditGroup("Kopplung").HasKey("pairing"));
                    // A fresh controller still finds the pairing after the legacy key is gone, so
                    // it was moved.
                    Assert.True(NewController().HasStoredPairing);
                    restored.ClearPairing();
                }
                finally
                {
                    Environment.SetEnvironmentVariable("STAGING_DISPATCHER_URL", url);
                    server.Stop();
                }
            }
        }
    }
}
