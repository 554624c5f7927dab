// Stand-in for the game's server and web backend: the console entry, `Server [PORT]` (default 8088), runs until Ctrl+C.
using System;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8088;
            using var server = new StandInServer(port);
            using var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            server.Start();
            Console.WriteLine($"Stand-in server on 127.0.0.1:{server.Port}");
            stop.Wait();
        }
    }
}
