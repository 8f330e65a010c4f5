// Stand-in for Android's launcher and the device's screen and touch: it starts the app as Android does and shows its
// screens as text lines; commands on standard input tap, type and go back.
//
// dotnet run --project stubs/Host [-- DATA_DIR]     (DATA_DIR: the app's data folder, default ~/.rind)
// Commands:
//   look                     print the current screen (title, views, dialog, menu, and what happened since the last look)
//   tap TEXT                 tap the view (or dialog button, or menu action) showing TEXT (an icon as {name}, a switch as [x] or [ ])
//   enter CAPTION = TEXT     type TEXT into the field captioned CAPTION ("search" for the list's search bar)
//   date DD.MM.YYYY          pick a date in the open date dialog
//   back | home | refresh    the back key, the action bar's home button, pull to refresh
//   grant PERMISSION         allow the app a permission (e.g. android.permission.WRITE_EXTERNAL_STORAGE), as in its settings
//   position LAT,LON         the device reports this position
//   pan LAT,LON              drag the shown map there
//   wait SECONDS | quit
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Android.StandIn;
using PerpetualEngine.Location;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Start(args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".rind"));
            Console.WriteLine(Screen.Look());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "quit")
                    break;
                if (line.Length == 0)
                    continue;
                try
                {
                    Console.WriteLine(Execute(line));
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + e.Message);
                }
            }
            Emulator.Shutdown();
            return 0;
        }

        /// <summary>Does Android's part: the app data folder, the application, the launcher activity.</summary>
        public static void Start(string dataDir)
        {
            if (Environment.GetEnvironmentVariable("RIND_LOG") == null)
                Emulator.Logger = null;
            Screen.Forget();
            Emulator.AppDataDir = dataDir;
            // The device's language and region: the app's own, German.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // The app's package: Boot finds its [Application] and its launcher activity there.
            System.Reflection.Assembly.Load("App");
            Emulator.Boot();
            // A person looks at the splash screen until the app moves on.
            Emulator.WaitFor(() => !(Emulator.CurrentActivity is AppCore.Droid.SplashActivity), TimeSpan.FromSeconds(10));
            Settle();
        }

        /// <summary>Runs one command and returns the screen after it.</summary>
        public static string Execute(string line)
        {
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "look": return Screen.Look();
                case "tap": Emulator.Run(() => Screen.Tap(argument)); break;
                case "enter":
                    var parts = argument.Split('=', 2);
                    Emulator.Run(() => Screen.Enter(parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : ""));
                    break;
                case "date":
                    var date = DateTime.ParseExact(argument, "dd.MM.yyyy", CultureInfo.InvariantCulture);
                    Emulator.Run(() => Screen.PickDate(date));
                    break;
                case "back": Emulator.Back(); break;
                case "home": Emulator.SelectOptionsItem(Android.Resource.Id.Home); break;
                case "refresh": Emulator.Run(Screen.Refresh); break;
                case "grant": Emulator.GrantedPermissions.Add(argument); break;
                case "position": SimpleLocationManager.SetLocation(Coordinate(argument, 0), Coordinate(argument, 1)); break;
                case "pan": Emulator.PanMap(Emulator.GoogleMaps.Last(), Coordinate(argument, 0), Coordinate(argument, 1)); break;
                case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(argument, CultureInfo.InvariantCulture))); break;
                default: return "! unknown command: " + command;
            }
            Settle();
            return Screen.Look();
        }

        /// <summary>The latitude (0) or longitude (1) of "LAT,LON".</summary>
        static double Coordinate(string argument, int index) => double.Parse(argument.Split(',')[index], CultureInfo.InvariantCulture);

        /// <summary>The pause after each settling round (tests that run many commands may shorten it).</summary>
        public static int SettleMilliseconds = 250;

        /// <summary>Lets posted work, activity starts and short delays finish.</summary>
        static void Settle()
        {
            for (int i = 0; i < 4; i++)
            {
                Emulator.WaitIdle();
                Thread.Sleep(SettleMilliseconds);
            }
        }
    }
}
