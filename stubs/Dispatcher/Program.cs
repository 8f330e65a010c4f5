// Stand-in for the BraroNia dispatcher relay server and the desktop software: console start of DispatcherServer.
// Usage: dotnet run --project stubs/Dispatcher -- [--port 8085] [--data Brilavia/Assets/test-data.json] [--state FILE]
//   --port   port on 127.0.0.1 (default 8085); the app's address is http://127.0.0.1:PORT/dispatcher-webapp/
//   --data   master data (JSON of Brilavia.Data.ManagementData), queued as "ManagementData" for each phone that pairs
//   --state  JSON file keeping devices, pairings and queue across restarts (else all is in memory)
// Prints "TAN: nnnnnn" (a new one after each pairing) and each upload. An input line (Enter) re-reads the data file
// and queues it again for every paired phone.
using System;
using System.IO;
using System.Threading;

namespace Dispatcher
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = 8085;
            string data = null, statePath = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--state") statePath = args[i + 1];
            }
            var server = DispatcherServer.Start(port, data != null ? File.ReadAllText(data) : null, statePath);
            Console.WriteLine("Dispatcher: " + server.BaseAddress + " desktop " + server.DesktopId);
            while (Console.ReadLine() != null)
            {
                if (data == null) continue;
                server.QueueManagementData(File.ReadAllText(data));
                Console.WriteLine("Queued ManagementData from " + data);
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
