/*
 * Follows a first start of a non-demo app from the disclaimer through the pairing screen into the
 * demo main menu. It checks that back then leaves the app and that a restart skips the disclaimer.
 */
using Xunit;

namespace App.Tests.Jobs
{
    [Collection("SharedApp")]
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsDisclaimerThenPairingThenDemoMainMenuAndLaterStartsSkipTheDisclaimer()
        {
            using (var app = new AppSession(demo: false))
            {
                Assert.Contains("== DisclaimerActivity", app.Screen);
                app.Do("tap Ich habe");
                app.Do("tap Weiter");
                app.WaitFor("== KopplungsActivity");
                Assert.Contains("[Kopplung starten]", app.Screen);
                // "Demo starten" skips pairing and opens the main menu.
                app.Do("tap Demo starten");
                app.WaitFor("== MainActivity: Dokumentationen");
                Assert.Contains("Tierkartei", app.Screen);
                Assert.Contains("Einstellungen", app.Screen);
                Assert.Contains("[img menu_symbol.svg]", app.Screen);
                // The splash, resumed when the disclaimer closes, routes only once: one back leaves the app.
                app.Do("wait 1");
                // If the splash routed a second time, another activity would remain on the stack
                // and back would not reach "(no activity)".
                Assert.Contains("(no activity)", app.Do("back"));

                // The acceptance given above persists, so the restart opens the main menu
                // directly.
                app.Restart();
                app.WaitFor("== MainActivity");
                Assert.DoesNotContain("Disclaimer", app.Screen);
            }
        }
    }
}
