using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Run
{
	/// <summary>
	/// Plays the engine's part that has no code here: the game-server stand-in on loopback, the objects the
	/// "loader" and "start" scenes hold, the folders the device would give, and the frames.
	/// </summary>
	public sealed class GameHost : IDisposable
	{
		public readonly string Root;
		public readonly string DocumentsFolder;
		public readonly string ServerConfigFolder;
		public readonly string ServerCustomFilesFolder;
		public readonly GameServer.Server Server;

		/// <summary>Folders under <paramref name="root"/>; the server serves its config and custom files from there.</summary>
		public GameHost(string root, Action<string> serverLog = null)
		{
			Root = Path.GetFullPath(root);
			DocumentsFolder = Path.Combine(Root, "Documents");
			ServerConfigFolder = Path.Combine(Root, "Server", "Config");
			ServerCustomFilesFolder = Path.Combine(Root, "Server", "CustomFiles");
			Directory.CreateDirectory(DocumentsFolder);
			Directory.CreateDirectory(ServerConfigFolder);
			Directory.CreateDirectory(ServerCustomFilesFolder);

			EngineHost.PersistentDataPath = DocumentsFolder;
			EngineHost.DataPath = Path.Combine(Root, "Data");
			EngineHost.TemporaryCachePath = Path.Combine(Root, "Cache");
			NativePlugin.DocumentsDirectory = DocumentsFolder;

			Server = new GameServer.Server(new GameServer.ServerOptions
			{
				Port = 0,
				DataFolder = Path.Combine(Root, "Server", "Records"),
				ConfigFolder = ServerConfigFolder,
				CustomFilesFolder = ServerCustomFilesFolder,
				Log = serverLog
			});
			Server.Start();

			EngineHost.RegisterScene("loader", BuildLoaderScene);
			EngineHost.RegisterScene("start", BuildStartScene);
		}

		/// <summary>The first scene the engine loads.</summary>
		public void Start()
		{
			Debug.Log("host: game server stand-in on 127.0.0.1:" + Server.Port);
			EngineHost.LoadLevel("loader");
		}

		private static void BuildLoaderScene()
		{
			Debug.Log("host: scene 'loader' loaded");
			new GameObject("GameLoader").AddComponent<GameLoader>();
		}

		private void BuildStartScene()
		{
			Debug.Log("host: scene 'start' loaded");
			// The UI root and its camera, which the screens are added under (UICamera.list).
			var uiRoot = new GameObject("UI Root");
			uiRoot.AddComponent<UIRoot>();
			var uiCamera = new GameObject("Camera");
			uiCamera.transform.parent = uiRoot.transform;
			uiCamera.AddComponent<Camera>();
			uiCamera.AddComponent<UICamera>();

			// The server connection and the network controllers on its object; its address is set before it wakes.
			var network = new GameObject("ServerConnection");
			network.SetActive(false);
			var connection = network.AddComponent<ServerConnection>();
			SetField(connection, "_iP", "127.0.0.1");
			SetField(connection, "_port", Server.Port);
			network.AddComponent<StartupNetworkSyncronization>();
			network.AddComponent<ServerTime>();
			network.AddComponent<ServerCurrencyStatisticsManager>();
			network.AddComponent<CustomFilesManager>();
			network.AddComponent<GameEventManager>();
			network.SetActive(true);

			new GameObject("GameLauncher").AddComponent<GameLauncher>();
		}

		private static void SetField(object target, string name, object value)
		{
			FieldInfo field = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			field.SetValue(target, value);
		}

		public void Dispose()
		{
			if (!EngineHost.HasQuit)
				EngineHost.Quit();
			Server.Stop();
		}
	}
}
