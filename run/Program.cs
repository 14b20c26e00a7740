using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Run
{
	public static class Program
	{
		/// <summary>dotnet run --project run -- [seconds] [folder]: runs the client for that long (default 20 s), then quits.</summary>
		public static int Main(string[] args)
		{
			float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 20f;
			string root = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "run-data");

			using (var host = new GameHost(root, line => Console.WriteLine("server: " + line)))
			{
				host.Start();
				EngineHost.RunFor(seconds);
				Debug.Log("host: quitting after " + seconds.ToString(CultureInfo.InvariantCulture) + " s");
			}
			return 0;
		}
	}
}
