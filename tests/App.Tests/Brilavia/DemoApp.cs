using System;
using App.Tests.Jobs;

namespace App.Tests.Brilavia
{
    /// <summary>One demo-mode app for all tests of a class (the demo master data, storage and screen), with short
    /// pauses between the host's commands.</summary>
    public sealed class DemoApp : IDisposable
    {
        public readonly AppSession Session = new AppSession();

        public DemoApp() { Host.Program.SettleMilliseconds = 0; }

        public void Dispose()
        {
            Host.Program.SettleMilliseconds = 250;
            Session.Dispose();
        }
    }
}
