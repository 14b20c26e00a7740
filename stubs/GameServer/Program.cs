// Console entry of the game-server stand-in: runs it on 127.0.0.1 and logs each request on one line.
using System;
using System.Threading;

namespace GameServer
{
    internal static class Program
    {
        private const string Usage = "usage: GameServer [--port N] [--config DIR] [--custom DIR] [--data DIR] [--client-version V] [--iap-shop FILE]";

        private static int Main(string[] args)
        {
            var options = new ServerOptions { Port = 11000 };
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--port": options.Port = int.Parse(value); break;
                    case "--config": options.ConfigFolder = value; break;
                    case "--custom": options.CustomFilesFolder = value; break;
                    case "--data": options.DataFolder = value; break;
                    case "--client-version": options.ExpectedClientVersion = value; break;
                    case "--iap-shop": options.IapShop = value == null ? null : System.IO.File.ReadAllBytes(value); break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
                if (value == null)
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
                i++;
            }

            var lines = new object();
            options.Log = line => { lock (lines) Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line); };
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            using (var server = new Server(options))
            {
                server.Start();
                stop.Wait();
            }
            return 0;
        }
    }
}
