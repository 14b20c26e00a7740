// Console entry of the upload backend's stand-in: runs it on 127.0.0.1 and logs each request on one line.
using System;
using System.Threading;

namespace UploadServer
{
    internal static class Program
    {
        private const string Usage = "usage: UploadServer [--port N] [--data DIR]";

        private static int Main(string[] args)
        {
            int port = 11001;
            string folder = "upload-data";
            for (int i = 0; i < args.Length; i += 2)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                if (value == null || (args[i] != "--port" && args[i] != "--data"))
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
                if (args[i] == "--port")
                    port = int.Parse(value);
                else
                    folder = value;
            }

            var lines = new object();
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            using (var backend = new Backend(folder, line => { lock (lines) Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line); }))
            {
                backend.Start(port);
                stop.Wait();
            }
            return 0;
        }
    }
}
