/*
 * Checks when the disclaimer must be accepted, based on the stored disclaimer version, and that
 * "Weiter" without the tick stays on the disclaimer.
 */
using App.Tests.Jobs;
using ManagementBase.Disclaimer;
using PerpetualEngine.Storage;
using Xunit;

namespace App.Tests.Management
{
    [Collection("SharedApp")]
    public class DisclaimerTests
    {
        [Fact]
        public void AcceptanceIsRequiredUnlessVersionTwoIsStoredVersionOneIsUpgradedAndWeiterNeedsTheTick()
        {
            using (var app = new AppSession(demo: false))
            {
                var storage = SimpleStorage.EditGroup("Disclaimer");
                Assert.True(DisclaimerForm.AcceptanceRequired);
                app.Do("tap Weiter");
                Assert.Contains("== DisclaimerActivity", app.Screen);
                Assert.True(DisclaimerForm.AcceptanceRequired);

                // A stored version 1 counts as accepted and is rewritten as version 2 when it is
                // checked.
                storage.Put("DisclaimerVersion", 1);
                Assert.False(DisclaimerForm.AcceptanceRequired);
                Assert.Equal(2, storage.Get("DisclaimerVersion", 0));

                // A stored version above 2 requires acceptance again.
                storage.Put("DisclaimerVersion", 3);
                Assert.True(DisclaimerForm.AcceptanceRequired);
            }
        }
    }
}
