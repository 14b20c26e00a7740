using Run;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Client
{
    /// <summary>The client started the way run/ starts it, in a folder of its own; quit and cleared afterwards.</summary>
    public abstract class ClientHost : IDisposable
    {
        protected readonly GameHost Host;
        private readonly string _root;

        protected ClientHost()
        {
            AsANewProcess();
            EngineHost.LogToConsole = false;
            SetStatic(typeof(StartupNetworkSyncronization), "StartSyncFinished", null); // no listener left by a client quit before its sync ended
            SetStatic(typeof(UI), "blocksCounter", 0); // a new process starts with input free, whatever the last test left blocked
            WeaponBehavior.HideWeapon = FPSGestures.AreGesturesBlocked = false; // and the weapon in hand, gestures free,
            foreach (var flag in typeof(FPSPlayer).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                if (flag.FieldType == typeof(bool) && !flag.IsLiteral && !flag.IsInitOnly)
                    flag.SetValue(null, false); // and the player's flags off (observer mode; no death carried over as a revival)
            _root = Path.Combine(Path.GetTempPath(), "client-test-" + Guid.NewGuid().ToString("N"));
            Host = new GameHost(_root, line => Debug.Log("server: " + line));
        }

        /// <summary>
        /// A new process starts these classes with empty statics; within one test process the last
        /// test's queue, replies and login are cleared instead (event subscriptions stay, as they are made once).
        /// </summary>
        private static void SetStatic(Type type, string name, object value) =>
            type.GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, value);

        /// <summary>After the client has quit, the next start is a new process's: the engine, the connection, the server time,
        /// the global save, the currency statistics and the startup sync start empty (and the other classes given).</summary>
        protected static void AsANewProcess(params Type[] alsoForget)
        {
            EngineHost.Reset();
            ForgetLastRun(new[] { typeof(ServerConnection), typeof(ServerTime), typeof(GlobalPlayerData), typeof(ServerCurrencyStatisticsManager) }.Concat(alsoForget).ToArray());
            StartupNetworkSyncronization.Reset();
        }

        protected static void ForgetLastRun(params Type[] types)
        {
            foreach (var type in types)
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                {
                    if (field.IsLiteral || typeof(Delegate).IsAssignableFrom(field.FieldType))
                        continue;
                    if (field.IsInitOnly)
                        (field.GetValue(null) as System.Collections.IDictionary)?.Clear();
                    if (field.IsInitOnly)
                        (field.GetValue(null) as System.Collections.IList)?.Clear();
                    else
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
        }

        /// <summary>Starts the client and, past the startup sync, enters the first story map's level as the menu does
        /// (the level load ends the launcher's scene, after which the game saves); optionally until the player is ready
        /// and no window is up.</summary>
        protected void StartInStoryLevel(bool untilPlayerIsReady = false)
        {
            Host.Start();
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true));
            PastTheBuildCheck();
            MapDescription map = MapsDescriptions.S.GetFirstMapByMode(global::CommonNetwork.GameModes.STORY);
            GlobalPlayerData.S.CurrentGameMode = map.Mode;
            GlobalPlayerData.S.CurrentMapID = map.ID;
            GlobalPlayerData.S.SaveData();
            Application.LoadLevelAsync(Useful.GetSceneNameToLoad());
            Assert.True(RunUntil(() => GameLauncher.InstanceGameObject == null));
            if (untilPlayerIsReady)
                Assert.True(RunUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized && UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
        }

        /// <summary>In the story's level, the given days survived (each day's report closed) until the player tires (the
        /// fatigue's overlay shown); then he leaves for the menu, which is returned open.</summary>
        protected UIGameMenu SurviveDaysAndOpenTheMenu(int days)
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            for (int day = 0; day < days; day++)
            {
                DayController.S.SkipHours(24);
                Assert.True(RunUntil(() => UIWindowsManager.GetOpenedWindow<SurvivalWindow>() != null && !UIWindowsManager.IsAnimating));
                UIWindowsManager.GetOpenedWindow<SurvivalWindow>().ActionButton.SendMessage("OnClick");
                Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            }
            Assert.True(RunUntil(() => FatigueController.Instance != null && !UI.IsInputBlocked));
            Useful.ReturnToGameMenu();
            return StartNetworkMenuTests.OpenMenu(null);
        }

        /// <summary>What the launcher does once its build check has passed (GameLauncher.Start): the store's
        /// initialisation and the start-time pair; the check itself stays in force and the store unpaid.</summary>
        protected static void PastTheBuildCheck()
        {
            Soomla.Store.SoomlaStore.Initialize(GameLauncher.SoomlaStoreAssets);
            Soomla.Store.SoomlaStore.StartIabServiceInBg();
            GameLauncher.UTCTimeOnGameStart = DateTime.UtcNow;
            GameLauncher.RealTimeDeltaOnGameStart = NativePlugin.GetSystemUptime();
        }

        /// <summary>Starts the client and, past the startup sync, makes the launcher's calls that follow its check and closes
        /// the check's box; gives the box's message as shown.</summary>
        protected static string StartPastTheBuildCheck(GameHost host)
        {
            host.Start();
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true && ServerCurrencyStatisticsManager.Instance != null));
            PastTheBuildCheck();
            UIMessageBox box = UIWindowsManager.GetOpenedWindow<UIMessageBox>();
            box.Close(UIWindow.AnimationTypes.FADE_AND_SCALE);
            return box.MessageLabel.text;
        }

        /// <summary>Starts the client (or a restarted one) and, past the startup sync, goes on as the launcher does once its
        /// check has passed (GameLauncher.Start, from the fog flag): its build check's box closed, the menu for a player who has
        /// finished the tutorial (its own canOpenGameMenu), else the tutorial's first map.</summary>
        protected void StartAsTheLauncherRoutes(GameHost host = null)
        {
            StartPastTheBuildCheck(host ?? Host);
            GameLauncher.IsFogOfWarLoadingAllowed = true;
            GameLauncher launcher = GameLauncher.InstanceGameObject.GetComponent<GameLauncher>();
            if ((bool)typeof(GameLauncher).GetMethod("canOpenGameMenu", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(launcher, null))
            {
                UIGameMenu.AddToScene();
                return;
            }
            UIFade.AddToScene();
            LoadingScreenController.ResetSavedIndicatorDegrees = true;
            LoadingScreenController.AddToScene();
            LoadingScreenController.Instance.PanelDepth = 205;
            GlobalPlayerData.S.CurrentGameMode = global::CommonNetwork.GameModes.TUTORIAL;
            GlobalPlayerData.S.CurrentMapID = MapsDescriptions.S.GetFirstMapByMode(global::CommonNetwork.GameModes.TUTORIAL).ID;
            GlobalPlayerData.S.SaveData();
            Application.LoadLevelAsync(Useful.GetSceneNameToLoad());
        }

        protected static bool RunUntil(Func<bool> condition, float seconds = 20f) => EngineHost.RunUntil(condition, seconds);

        protected static bool Logged(string text) => EngineHost.LogLines.ToArray().Any(l => l.Contains(text));

        public void Dispose()
        {
            bool levelEntered = Logged("host: level '");
            Host.Dispose();
            EngineHost.Reset();
            if (levelEntered)
                ForgetTheGameClient();
            try { Directory.Delete(_root, true); } catch (IOException) { }
        }

        /// <summary>The next process would start with no game client: a fresh player, not the level's (whose handlers
        /// point at the level's destroyed objects), however the level was entered.</summary>
        protected static void ForgetTheGameClient()
        {
            SetStatic(typeof(GameClient), "_S", null);
            SetStatic(typeof(GameClient), "WasInstantiated", false);
            SetStatic(typeof(GameClient), "_HasPlayer", (byte)0);
            SetStatic(typeof(GameClient), "_player", new Player());
        }
    }
}
