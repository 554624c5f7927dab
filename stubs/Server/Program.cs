// Stand-in for the game's server and web backend: the console entry, `Server [PORT...]` (default 8088), one game
// server per port (labels local-1, local-2, ...); each line typed on the console is an operator command for all of
// them (see Operations.cs); runs until Ctrl+C.
using System;
using System.Linq;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var servers = StandInServer.Group(args.Length > 0 ? args.Select(int.Parse).ToArray() : new[] { 8088 });
            using var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            foreach (var server in servers)
            {
                server.Start();
                Console.WriteLine($"Stand-in server {server.Label} on 127.0.0.1:{server.Port}");
            }
            new Thread(() =>
            {
                for (var line = Console.ReadLine(); line != null; line = Console.ReadLine())
                {
                    foreach (var server in servers)
                        Console.WriteLine($"{server.Label}: {server.Command(line)}");
                }
            }) { IsBackground = true }.Start();
            stop.Wait();
            foreach (var server in servers)
                server.Dispose();
        }
    }
}
