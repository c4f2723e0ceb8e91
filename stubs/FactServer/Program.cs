// Stand-in for the vendor's web API (excel/*.php): the command line that runs it.
//   mono FactServer.exe <port> [data file]     (the data file defaults to data.json beside the exe)
using System;
using System.IO;
using System.Threading;

namespace FactServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2 || !int.TryParse(args[0], out var port) || port < 1 || port > 65535)
            {
                Console.Error.WriteLine("usage: FactServer.exe <port> [data file]");
                return 2;
            }
            var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            Server server;
            try
            {
                server = new Server(port, dataFile);
                server.Start();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"FactServer: {ex.Message}");
                return 1;
            }
            Console.WriteLine($"FactServer listening on http://127.0.0.1:{port}/ with {Path.GetFullPath(dataFile)}");

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.WaitOne();
            server.Stop();
            Console.WriteLine("FactServer stopped");
            return 0;
        }
    }
}
