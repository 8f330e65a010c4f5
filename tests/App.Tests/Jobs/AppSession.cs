using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Android.StandIn;
using Xunit;

namespace App.Tests.Jobs
{
    /// <summary>
    /// The app started by the host's own start code from a new data folder, driven with the host's commands as a
    /// person would; Screen is what the host printed last.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "rind-tests-" + Guid.NewGuid().ToString("N"));
        public string Screen { get; private set; }

        public AppSession(bool demo = true)
        {
            Host.Program.Start(DataDir);
            Screen = Do("look");
            if (demo)
            {
                Do("tap Ich habe");
                Do("tap Weiter");
                WaitFor("Demo starten");
                Do("tap Demo starten");
                WaitFor("MainActivity");
            }
        }

        public string Do(string command) => Screen = Host.Program.Execute(command);

        /// <summary>From the disclaimer of a first start: pairs through the test dispatcher with the TAN.</summary>
        public void Pair(long tan)
        {
            Do("tap Ich habe");
            Do("tap Weiter");
            WaitFor("Kopplung starten");
            Do("refresh");
            Do("tap Testdrehscheibe");
            Do("enter TAN = " + tan);
            Do("tap Kopplung starten");
        }

        /// <summary>Looks at the screen until it shows the text (at most 15 s).</summary>
        public string WaitFor(string text)
        {
            var watch = Stopwatch.StartNew();
            while (!Do("look").Contains(text) && watch.Elapsed < TimeSpan.FromSeconds(15))
                Thread.Sleep(200);
            Assert.Contains(text, Screen);
            return Screen;
        }

        /// <summary>Quits the app and starts it again on the same data folder, doing whileStopped in between.</summary>
        public void Restart(Action whileStopped = null)
        {
            Emulator.Shutdown();
            whileStopped?.Invoke();
            Host.Program.Start(DataDir);
            Screen = Do("look");
        }

        public void Dispose()
        {
            var errors = Emulator.Errors;
            Emulator.Shutdown();
            Directory.Delete(DataDir, true);
            Assert.Empty(errors);
        }
    }

    /// <summary>
    /// The dispatcher stand-in on a free port of 127.0.0.1, the app's test dispatcher pointed at it; its state file
    /// lets it start again after a stop.
    /// </summary>
    public sealed class TestDispatcher : IDisposable
    {
        readonly string statePath = Path.Combine(Path.GetTempPath(), "rind-dispatcher-" + Guid.NewGuid().ToString("N") + ".json");
        public Dispatcher.DispatcherServer Server { get; private set; }

        public TestDispatcher(string masterData = null)
        {
            Server = Dispatcher.DispatcherServer.Start(0, masterData ?? File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "assets", "test-data.json")), statePath);
            Environment.SetEnvironmentVariable("STAGING_DISPATCHER_URL", Server.BaseAddress);
        }

        /// <summary>Starts the stopped dispatcher again on its port, with its devices, pairings and queue.</summary>
        public void Restart() => Server = Dispatcher.DispatcherServer.Start(Server.Port, Server.ManagementDataJson, statePath);

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("STAGING_DISPATCHER_URL", null);
            Server.Stop();
            File.Delete(statePath);
        }
    }
}
