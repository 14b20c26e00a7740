/*
 * Covers the game's launch and startup network sync, the loading screen, restarts and the main
 * menu's persona, map, settings and personal-data screens. OpenMenu brings a started host past the
 * sync and the build check box into the menu; Click scrolls the menu's private states list through
 * reflection and presses the matching state button. TopBox waits for a settled message box whose
 * text begins with a localized message. NoException scans the log for exception lines. WalkTo,
 * OpenMenu, EnterSettings and Click are internal so other test classes reuse them, and WalkTo
 * stands in for movement by moving a collider and sending trigger messages by hand.
 */
using System.Reflection;
using CommonNetwork;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    /// <summary>The start, the network sync and the menu's persona, settings and personal-data screens.</summary>
    public class StartNetworkMenuTests : ClientHost
    {
        /// <summary>
        /// Only "[Exception]" lines count here; "[Error]" lines do not fail these tests.
        /// </summary>
        private static bool NoException() => !EngineHost.LogLines.ToArray().Any(l => l.StartsWith("[Exception]"));

        /// <summary>
        /// Localized text stores line breaks as the two characters backslash and n; they are
        /// replaced by a real newline so the prefix matches the shown message. If RunUntil gives
        /// up, null is returned and the caller's member access or NotNull fails.
        /// </summary>
        private static UIMessageBox TopBox(string messageKey) =>
            RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && !UIWindowsManager.IsAnimating && UIMessageBox.settings.Message.StartsWith(Locale.Instance.Get(messageKey).Replace("\\n", "\n")))
                ? (UIMessageBox)UIWindowsManager.TopWindow : null;

        [Fact]
        public void ASyncFailedWhileTheServerWasDownIsAnnouncedOnceItSucceedsAndCurrencyIsRecorded()
        {
            // The port is kept so that a new server can later listen where the client already
            // connects.
            int port = Host.Server.Port;
            Host.Server.Stop();
            Host.Start();
            // With the server stopped, the startup sync must end in failure first.
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == false));

            // Same port and the same host folders as the stopped server, so the client's retry
            // reaches a server with the same data.
            using (var server = new GameServer.Server(new GameServer.ServerOptions { Port = port, DataFolder = Path.Combine(Host.Root, "Server", "Records"), ConfigFolder = Host.ServerConfigFolder, CustomFilesFolder = Host.ServerCustomFilesFolder }))
            {
                server.Start();
                // The retried sync must succeed within 40 seconds of the server coming up.
                Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true && ServerCurrencyStatisticsManager.Instance != null, 40f));
                GlobalPlayerData.S.GainCurrency(CurrencyType.CRYSTALS, 10, CurrencyChangeReason.DAY_BONUS);
                // Exactly one currency record, the 10-crystal bonus, must reach the new server for
                // this user. Leaving the using block disposes the server.
                Assert.True(RunUntil(() => server.GetUser(ServerConnection.UserId).Currency.Count == 1));
            }
            Assert.True(NoException());
        }

        [Fact]
        public void TheRegularResyncFetchesAConfigFileChangedOnTheServer()
        {
            // Local copy of the served config file under the documents folder's Data directory.
            string served = Path.Combine(Host.DocumentsFolder, "Data", "Served.bytes");
            File.WriteAllText(Path.Combine(Host.ServerConfigFolder, "Served.bytes"), "first");
            Host.Start();
            // The first sync must fetch the file before its content is changed on the server.
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true && File.Exists(served)));

            File.WriteAllText(Path.Combine(Host.ServerConfigFolder, "Served.bytes"), "changed on the server");
            GameLauncher.InvokeStartupSync(); // as GameClient.Update calls it every PointsRefreshTime
            // The resync must overwrite the local copy with the server's new content.
            Assert.True(RunUntil(() => File.ReadAllText(served) == "changed on the server"));
            Assert.True(NoException());
        }

        [Fact]
        public void TheLevelsLoadingScreenShowsATipOnceTheIntroHasBeenSeen()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            // Reloads the current level so its loading screen is shown after the intro has already
            // been seen.
            Application.LoadLevelAsync(Application.loadedLevelName);
            Assert.True(RunUntil(() => LoadingScreenController.Instance != null && LoadingScreenController.Instance.TipLabel.text.Length > 0));
            // The tip must be one of the three localized texts Tips/0, Tips/1 and Tips/2.
            Assert.Contains(LoadingScreenController.Instance.TipLabel.text, new[] { 0, 1, 2 }.Select(i => Locale.Instance.Get("Tips/" + i)));
            Assert.False(Logged("No tips for map type"));
        }

        [Fact]
        public void TheBuildCheckBoxOpensTheGamesStorePage()
        {
            Host.Start();
            // The build check box is expected on a plain start, without PastTheBuildCheck.
            Assert.NotNull(TopBox("UI/CompromisedBuild/Message"));
            UIMessageBox.Instance.LeftButton.onClick();
            Assert.NotEmpty(GameSettings.S.AppID);
            // The logged request must name the AppID checked just above.
            Assert.True(Logged("store page requested for app " + GameSettings.S.AppID + " "));
        }

        [Fact]
        public void APricedCharacterIsUnlockedForItsSkillPointsAndAPricedMapRefusedWhenShortThenUnlocked()
        {
            UIGameMenu menu = OpenMenu();
            Click(menu, UIGameMenu.States.PERSONA);
            Assert.True(RunUntil(() => menu.CurrentState == UIGameMenu.States.PERSONA));
            // The first persona entry is the Survivor character.
            Assert.Equal(Locale.Instance.Get("Characters/Survivor"), Button(menu, UIGameMenu.States.PERSONA, 0).Text);
            // Entry 1 is a priced character; selecting it shows the unlock button.
            Click(menu, UIGameMenu.States.PERSONA, 1);
            Assert.True(RunUntil(() => menu.UnlockButton.Visible));

            // 5 points are granted, and the unlock below must take exactly 5: with p points before
            // the unlock, p - 5 remain after it.
            GlobalPlayerData.S.GainCurrency(CurrencyType.SKILL_POINTS, 5, CurrencyChangeReason.AwardForLevelup);
            int points = GlobalPlayerData.S.SkillPoints, crystals = GlobalPlayerData.S.Crystals;
            menu.UnlockButton.onClick();
            Assert.True(GlobalPlayerData.S.IsCharacterPurchased(1));
            Assert.Equal(points - 5, GlobalPlayerData.S.SkillPoints);
            // A character paid for in skill points must leave crystals unchanged.
            Assert.Equal(crystals, GlobalPlayerData.S.Crystals);

            MapDescription priced = MapsDescriptions.S.GetFirstMapByMode(GameModes.SURVIVAL2);
            Click(menu, UIGameMenu.States.BACK);
            Click(menu, UIGameMenu.States.SURVIVAL);
            // The priced map's entry is found by its ID as the linked id.
            Click(menu, UIGameMenu.States.SURVIVAL, priced.ID);
            Assert.True(RunUntil(() => menu.UnlockButton.Visible));
            menu.UnlockButton.onClick();
            // The refusal shows the localized text, ": " and the shortfall; a cost of 50 with 0
            // crystals reads ": 50".
            Assert.Equal(Locale.Instance.Get("UI/Global/NotEnoughCrystals") + ": " + (priced.Cost - crystals), TopBox("UI/Global/NotEnoughCrystals").MessageLabel.text);
            UIMessageBox.Instance.LeftButton.onClick();
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            // Grants exactly the shortfall, so the unlock below must leave 0 crystals.
            GlobalPlayerData.S.GainCurrency(CurrencyType.CRYSTALS, priced.Cost - crystals, CurrencyChangeReason.IAPPurchase);
            menu.UnlockButton.onClick();
            Assert.True(GlobalPlayerData.S.IsMapPurchased(priced.ID));
            Assert.False(priced.IsLocked());
            Assert.Equal(0, GlobalPlayerData.S.Crystals);
            Assert.True(NoException());
        }

        [Fact]
        public void PersonalDataOpensFromTheMenusSettingsState()
        {
            UIGameMenu menu = OpenMenu();
            MenuSettingsWindow settings = EnterSettings(menu);
            settings.PersonalDataButton.onClick();
            Assert.True(RunUntil(() => UIWindowsManager.GetOpenedWindow<PersonalDataWindow>() != null));
            Assert.True(NoException());
        }

        [Fact]
        public void PurchasesRestoredFromTheMenusSettingsStateComplete()
        {
            UIGameMenu menu = OpenMenu();
            MenuSettingsWindow settings = EnterSettings(menu);
            settings.RestoreIAPTransactionsButton.onClick();
            // Restoring asks for confirmation first; its right button accepts.
            TopBox("UI/IAP/TransactionsRestorationConfirmation").RightButton.onClick();

            Assert.NotNull(TopBox("UI/IAP/SuccessfullyRestoredTransactions"));
            // After the success box the menu must still be in its settings state.
            Assert.Equal(UIGameMenu.States.SETTINGS, menu.CurrentState);
            // No "__BACKUP__" folder may be left in the documents folder once restoring has
            // finished.
            Assert.False(Directory.Exists(Path.Combine(Host.DocumentsFolder, "__BACKUP__")));
            // Input must be unblocked again after restoring.
            Assert.False(UI.IsInputBlocked);
            Assert.True(NoException());
        }

        [Fact]
        public void ErasingPersonalDataEndsWithARestartIntoTheStartScene()
        {
            OpenMenu();
            UIWindowsManager.OpenWindow<PersonalDataWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
            Assert.True(RunUntil(() => UIWindowsManager.GetOpenedWindow<PersonalDataWindow>() != null && !UIWindowsManager.IsAnimating));
            UIWindowsManager.GetOpenedWindow<PersonalDataWindow>().PersonalDataRemovalButton.onClick();
            // Erasing needs two confirmations, each accepted with its right button.
            TopBox("UI/PersonalDataWindow/DataRemovalConfirmation").RightButton.onClick();
            TopBox("UI/PersonalDataWindow/DataRemovalSecondaryConfirmation").RightButton.onClick();

            // Closing the success box starts the restart.
            TopBox("UI/PersonalDataWindow/DataSuccessfullyRemoved").LeftButton.onClick();
            // 2 = the first start plus the restart into the start scene.
            Assert.True(RunUntil(() => EngineHost.LogLines.ToArray().Count(l => l.Contains("scene 'start' loaded")) == 2));
            Assert.True(GameLauncher.ForcedRestart);
            Assert.True(NoException());
        }

        [Fact]
        public void TheInGameRestartLoadsTheBaseMap()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            // The restart must land in the base map with an initialized player.
            GameClient.player.RestartGame(true);
            Assert.True(RunUntil(() => Application.loadedLevelName == GameClient.BaseMapName && FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized));
            // The player is reset to the character's full health of 100.
            Assert.Equal(100f, FPSPlayer.Instance.hitPoints); // the reset player at the character's full health
            Assert.False(Logged("FATAL error - global desync"));
            Assert.True(NoException());
        }

        [Fact]
        public void TheStoryLevelsZoneExitLoadsTheBaseWithTheAccountSavedWalkingPastItDoesNothing()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            // The zone exit is the scene's MapLoader, found by its position.
            Vector3 exit = UnityEngine.Object.FindObjectOfType<MapLoader>().transform.position;
            Item bandage = ShopsManager.S.GetShopData(0).ItemsList.ToArray().First(i => i.Type == Item.Types.HEALTH_KIT);
            // Two bandages are added so the check after the move can prove the saved inventory
            // carried them over.
            GameClient.player.Inventory.AddClonedItem(bandage.Clone(), 2);
            string account = Path.Combine(Host.DocumentsFolder, "STORY", "account.bin");
            // The account file's write time before the move; the move into the exit must write the
            // file again.
            DateTime saved = File.GetLastWriteTimeUtc(account);

            // 5 m along z and 1 m down: close to the exit but not on it, so no load may start
            // within the 3 seconds that follow.
            WalkTo(exit + new Vector3(0f, -1f, 5f)); // beside it
            EngineHost.RunFor(3f);
            Assert.NotEqual(GameClient.BaseMapName, Application.loadedLevelName);
            // 1 m below the exit's position, standing on it.
            WalkTo(exit + new Vector3(0f, -1f, 0f));
            Assert.True(RunUntil(() => Application.loadedLevelName == GameClient.BaseMapName && FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized));
            // A later write time proves the account was saved on leaving the level.
            Assert.True(File.GetLastWriteTimeUtc(account) > saved);
            Assert.Equal(2, GameClient.player.Inventory.GetItemsByID(bandage.ID).Sum(i => i.Amount));
            Assert.True(NoException());
        }

        /// <summary>Puts the player (or the mob of the body given) at the point (its feet); each trigger its collider then
        /// overlaps gets OnTriggerEnter, as the engine sends it.</summary>
        internal static void WalkTo(Vector3 point, Collider body = null)
        {
            // Without a body given, the player's own collision collider is moved.
            body = body ?? FPSPlayer.Instance.Collision;
            body.transform.position = point;
            // Every collider in the scene is checked; only triggers whose bounds intersect the
            // body's bounds get the message, and no OnTriggerExit or OnTriggerStay is ever sent.
            foreach (Collider trigger in UnityEngine.Object.FindObjectsOfType<Collider>())
                if (trigger.isTrigger && trigger.bounds.Intersects(body.bounds))
                    trigger.SendMessage("OnTriggerEnter", body);
        }

        [Fact]
        public void LinkAccountSaysTheGameIsNotLinked()
        {
            MenuSettingsWindow settings = EnterSettings(OpenMenu());
            settings.LinkAccountButton.onClick();
            // The label must show translated text, not the raw key itself.
            Assert.NotEqual("UI/Android/AccountNotLinkedMessage", TopBox("UI/Android/AccountNotLinkedMessage").MessageLabel.text);
        }

        /// <summary>
        /// Passes this test's host, so OpenMenu starts it first.
        /// </summary>
        private UIGameMenu OpenMenu() => OpenMenu(Host);

        /// <summary>The menu, once past the startup sync, as the launcher opens it after the tutorial (the host started
        /// first unless the start scene is loaded again).</summary>
        internal static UIGameMenu OpenMenu(Run.GameHost host)
        {
            // A null host is not started; that case is for a start scene loaded again, where the
            // startup sync is awaited again.
            host?.Start();
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true && ServerCurrencyStatisticsManager.Instance != null));
            // PastTheBuildCheck runs only when the host was started here.
            if (host != null)
                PastTheBuildCheck();
            // The build check's box closed, as the launcher closes it once its check has passed.
            TopBox("UI/CompromisedBuild/Message").Close(UIWindow.AnimationTypes.FADE_AND_SCALE);
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            // Set before the menu is added, so the menu opens as it does once the tutorial is
            // done.
            GlobalPlayerData.S.WasTutorialModeCompleted = true;
            UIGameMenu.AddToScene();
            UIGameMenu menu = UIGameMenu.Instance;
            // The menu leaves NONE once it has built its first state.
            Assert.True(RunUntil(() => menu.CurrentState != UIGameMenu.States.NONE));
            // A further 0.2 seconds lets the menu's list settle before any state is clicked.
            EngineHost.RunFor(0.2f);
            return menu;
        }

        internal static MenuSettingsWindow EnterSettings(UIGameMenu menu)
        {
            // The settings window opens when the SETTINGS state is clicked.
            Click(menu, UIGameMenu.States.SETTINGS);
            Assert.True(RunUntil(() => UIWindowsManager.GetOpenedWindow<MenuSettingsWindow>() != null && !UIWindowsManager.IsAnimating));
            // A further 0.1 seconds lets the window finish settling before it is returned.
            EngineHost.RunFor(0.1f);
            return UIWindowsManager.GetOpenedWindow<MenuSettingsWindow>();
        }

        /// <summary>Scrolls the states list to the entry, as the player's drag does, and clicks its button.</summary>
        internal static void Click(UIGameMenu menu, UIGameMenu.States state, int linkedID = -1)
        {
            // The states list is a private field, so it is read by reflection on the menu
            // instance.
            object list = typeof(UIGameMenu).GetField("statesList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu);
            // Its private items field holds every entry, including entries scrolled out of view.
            var items = (BetterList<UIGameMenuStatesListConfigurator>)list.GetType().GetField("items", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
            // Single throws if no entry, or more than one, matches the state and linked id.
            // ScrollToItem makes that entry's button visible.
            list.GetType().GetMethod("ScrollToItem").Invoke(list, new object[] { items.ToArray().Single(i => i.State == state && i.LinkedID == linkedID) });
            // Button only finds visible buttons, so this step needs the scroll above.
            Button(menu, state, linkedID).onClick();
        }

        /// <summary>
        /// Only visible buttons count; a hidden one that shows the same state is ignored.
        /// </summary>
        private static UIMenuStateButton Button(UIGameMenu menu, UIGameMenu.States state, int linkedID) =>
            menu.StatesListView.GetComponentsInChildren<UIMenuStateButton>().Single(b => b.Visible && b.State == state && b.LinkedID == linkedID);
    }
}
