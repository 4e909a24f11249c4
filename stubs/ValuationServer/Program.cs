// Stand-in for the valuation web service as a program: ValuationServer.exe <port> [data file].
using System;
using System.IO;
using System.Threading;

namespace ValuationServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8086;
            var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");
            using (var server = new Server(Seed.Load(dataFile)))
            {
                server.Start(port);
                Console.WriteLine("Valuation service listening on http://127.0.0.1:" + port + "/");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
