/*
 * Plays through the player's life in the level: hurt and poisoned, dying and being revived, days
 * ending, sleeping, weather, campfires, cooking, the lost-inventory bag and falling out of bounds.
 * Each test acts through the same calls and buttons the game uses, waits for windows to open and
 * finish animating, and presses their buttons. At the end each test checks the log for exceptions
 * and errors. Die, ConfirmSleep and StartNewGameFromMenu are shared steps. StartNewGameFromMenu
 * first survives enough story days to unlock the mode.
 */
using Debuffs;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class PlayerLifeTests : ClientHost
    {
        /// <summary>
        /// Besides exception lines, any line that starts with "[Error]" also counts as a failure
        /// here.
        /// </summary>
        private static bool NoException() => !EngineHost.LogLines.ToArray().Any(l => l.StartsWith("[Exception]") || l.StartsWith("[Error]"));

        [Fact]
        public void HitsShowPainAndAPoisonTicksOncePerPeriod()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            FPSPlayer fps = FPSPlayer.Instance;
            float hp = fps.hitPoints;
            fps.ApplyDamage(null, 2f, DamageType.NOTYPE, DeathReason.MONSTER, false);
            // A direct hit of 2 takes exactly 2 HP off.
            Assert.Equal(hp - 2f, fps.hitPoints);

            // A 2-a-second poison for 1.5 s ticks twice (at its start and one second on).
            GameClient.player.PlayerData.myDebuffsController.ApplyDebuff(new BaseDebuff(DebuffType.POISON, 2f, 1.5f, 0f, 1f, null, false));
            // Two seconds is past the poison's 1.5 s, so a third tick would show here as an extra
            // loss.
            EngineHost.RunFor(2f);
            // The two ticks of 2 each come on top of the earlier hit: 2 + 2 + 2 = 6.
            Assert.Equal(hp - 6f, fps.hitPoints);
            Assert.True(NoException());
        }

        [Fact]
        public void DeathOffersResurrectionAnItemOrTokensReviveDecliningProcessesTheDeathARestartOffersTheCheckpoint()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            FPSPlayer fps = FPSPlayer.Instance;
            // The quest trigger is entered with the player's collider, which starts the first
            // quest and sets the checkpoint the restart offers at the end of the test.
            UnityEngine.Object.FindObjectOfType<QuestSystemActivationTrigger>().SendMessage("OnTriggerEnter", fps.Collision); // the first quest, the story's checkpoint
            QuestTests.DismissInfoBox();
            // The player is given exactly the resurrection cost in tokens, so paying it leaves 0.
            GlobalPlayerData.S.GainCurrency(global::CommonNetwork.CurrencyType.GOLD_TOKENS, GameSettings.S.PlayerResurrectionCostInGoldTokens, global::CommonNetwork.CurrencyChangeReason.UNKNOWN);

            // A revival item carried is offered first: using it revives the player with the settings' share of HP.
            Item kit = ShopsManager.S.GetShopData(0).ItemsList.ToArray().First(i => i.Type == Item.Types.RESURRECTION);
            GameClient.player.Inventory.AddClonedItem(kit.Clone(), 1);
            ResurrectionWindow offer = Die(fps);
            offer.RightButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => fps.hitPoints > 0f && UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            // HP after revival is the settings' percentage of the maximum, rounded. For example,
            // 100 max HP and a setting of 30 give 30.
            Assert.Equal(Mathf.Round(GameClient.player.PlayerData.MaxHP * GameSettings.S.PlayerHitPointsAfterResurrection / 100f), fps.hitPoints);
            // The item was used up, so the inventory returns null for its ID.
            Assert.Null(GameClient.player.Inventory.GetItemsByID(kit.ID));

            // Without one, paying the tokens revives the player.
            fps.IsInvulnerable = false;
            offer = Die(fps);
            offer.LeftTextureButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => fps.hitPoints > 0f && UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            Assert.Equal(0, GlobalPlayerData.S.GoldTokens);

            // Declining (and confirming) lets the death run: it is counted, and the story revives the player.
            int deaths = GlobalPlayerData.S.DeathsCount;
            fps.IsInvulnerable = false;
            offer = Die(fps);
            // With no revival item, the same right button now declines the offer. The message box
            // that follows asks for confirmation through its own right button.
            offer.RightButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && !UIWindowsManager.IsAnimating));
            ((UIMessageBox)UIWindowsManager.TopWindow).RightButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => GlobalPlayerData.S.DeathsCount == deaths + 1 && fps.hitPoints > 0f));

            // The revived player has the HUD back: its pause button opens the pause menu.
            Assert.True(HUD.Instance.gameObject.activeInHierarchy);
            HUD.Instance.PauseButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIIngameMenuWindow && !UIWindowsManager.IsAnimating));

            // Its restart asks, then offers the checkpoint by its task's title, in words.
            Assert.Equal(Locale.Instance.Get("UI/Settings/StorySuicideConfirmation"), TutorialTests.Restart((UIIngameMenuWindow)UIWindowsManager.TopWindow));
            // The checkpoint box is recognized by its right button's text, "Load checkpoint". It
            // gets up to 10 s to appear.
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && UIMessageBox.settings.RightButtonText == "Load checkpoint" && !UIWindowsManager.IsAnimating, 10f));
            Assert.StartsWith("Restart from the checkpoint at the task ", UIMessageBox.settings.Message);
            // The task title "Cloth" appears in the message inside label markup that closes with
            // "[-]".
            Assert.Contains("]Cloth[-]", UIMessageBox.settings.Message);
            Assert.True(NoException());
        }

        [Fact]
        public void TheDayEndsWithItsSurvivalReportAndClosingItStartsTheNextDay()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            int day = GameClient.player.PlayerData.Day, crystals = GlobalPlayerData.S.Crystals;
            // Skipping 24 hours ends the day, and the survival report opens for it.
            DayController.S.SkipHours(24);
            SurvivalWindow report = null;
            Assert.True(RunUntil(() => (report = UIWindowsManager.GetOpenedWindow<SurvivalWindow>()) != null && !UIWindowsManager.IsAnimating));
            Assert.Equal(8, report.StatisticsGroup.GetComponentsInChildren<UICharacteristic>().Length);
            // The day's bonus crystals from DayBonusesData are added by the time the report is up.
            Assert.Equal(crystals + DayBonusesData.S[day].GetCrystals(), GlobalPlayerData.S.Crystals);
            report.ActionButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => GameClient.player.PlayerData.Day == day + 1 && UIWindowsManager.TopWindow == null));
            Assert.True(NoException());
        }

        [Fact]
        public void TheStoryIntroShowsItsSlidesATapSkipsOneAndItClosesAfterTheLast()
        {
            StartInStoryLevel();
            Assert.True(RunUntil(() => StoryIntroWindow.Instance != null && !UIWindowsManager.IsAnimating));
            UITexture[] slides = StoryIntroWindow.Instance.PrimaryStoryData.Pages[0].Slides;
            Assert.True(slides[0].Visible && !slides[1].Visible);
            // Game time stands still while the intro shows its slides.
            Assert.Equal(0f, Time.timeScale);
            StoryIntroWindow.Instance.CollisionControl.SendMessage("OnClick");
            Assert.True(!slides[0].Visible && slides[1].Visible);
            // The intro counts as seen only once it closes, not when a slide is skipped.
            Assert.False(GameClient.player.PlayerData.HasPlayerSeenIntro);
            // After the last slide the window closes on its own within 8 s. The seen flag is then
            // set and time runs again at normal speed.
            Assert.True(RunUntil(() => StoryIntroWindow.Instance == null && GameClient.player.PlayerData.HasPlayerSeenIntro && Time.timeScale == 1f, 8f));
            Assert.True(NoException());
        }

        [Fact]
        public void AnAdventureEnteredFromTheMenuEndsWithItsLastQuestInItsReportPayingItsPoints()
        {
            // The player opens the adventures (open to him once he survived the story's days): the map's is picked; he starts it.
            MapDescription map = MapsDescriptions.S.GetFirstMapByMode(global::CommonNetwork.GameModes.ADVENTURE);
            StartNewGameFromMenu(UIGameMenu.States.ADVENTURE, global::CommonNetwork.GameModes.ADVENTURE);
            // The loaded scene must be the scene of the first adventure map.
            Assert.Equal(map.SceneName, Application.loadedLevelName);

            // An adventure takes its quest at once; its items are in the level's code-locked box.
            Player player = GameClient.player;
            QuestTaskData quest = null;
            Assert.True(RunUntil(() => (quest = player.tasksManager.QuestTasks.SingleOrDefault(q => q.IsPrimaryQuest)) != null));
            int points = GlobalPlayerData.S.AdventurePoints;
            InventoryWindow box = QuestTests.OpenLevelBox();
            // Only the item the quest targets is taken out of the box.
            QuestTests.TakeFromBox(box, i => i.ID == quest.TargetID);
            box.CloseButton.SendMessage("OnClick");
            QuestTests.DismissInfoBox();

            // Its last quest done, the adventure ends in its report with its points paid; the report returns to the menu.
            AdventureCompletionWindow report = null;
            Assert.True(RunUntil(() => (report = UIWindowsManager.GetOpenedWindow<AdventureCompletionWindow>()) != null && !UIWindowsManager.IsAnimating));
            Assert.Equal(8, report.StatisticsGroup.GetComponentsInChildren<UICharacteristic>().Length);
            Assert.True(GlobalPlayerData.S.IsAdventureCompleted(map.ID));
            Assert.Equal(points + map.AdventurePointsReward, GlobalPlayerData.S.AdventurePoints);
            // The reward is positive, so the points check above really shows a payment.
            Assert.True(map.AdventurePointsReward > 0);
            report.ActionButton.SendMessage("OnClick");
            // The report's button leaves the level, and the player is gone once FPSPlayer.Instance
            // is null.
            Assert.True(RunUntil(() => FPSPlayer.Instance == null));
            Assert.True(NoException());
        }

        [Fact]
        public void SleepingInTheBagOrASanctuaryPassesItsHours()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            Player player = GameClient.player;
            SleepingBagItem bag = (SleepingBagItem)ShopsManager.S.GetShopData(0).ItemsList.ToArray().First(i => i is SleepingBagItem);
            // Two bags are added so that one is still left for the second, refused use.
            player.Inventory.AddClonedItem(bag.Clone(), 2);
            byte hour = DayController.S.CurrentHour;
            bool? slept = null;
            player.UseItem(player.Inventory.GetItemsByID(bag.ID)[0], b => slept = b);
            ConfirmSleep();
            Assert.True(RunUntil(() => slept == true));
            // The hour wraps at 24. Starting at 22 and sleeping 8 hours gives 6.
            Assert.Equal((hour + bag.SleepData.SleepingHours) % 24, DayController.S.CurrentHour);

            // Slept in again before its delay between sleeps has passed, the bag is refused.
            player.UseItem(player.Inventory.GetItemsByID(bag.ID)[0], b => slept = b);
            // The refusal is reported through the callback at once, before any frame runs.
            Assert.False(slept);
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && !UIWindowsManager.IsAnimating));
            // Only the part of the message before its first '{' placeholder is searched for in the
            // log.
            Assert.True(Logged(Locale.Instance.Get("UI/SleepingBagCanNotBeUsedMessage").Split('{')[0]));
            ((UIMessageBox)UIWindowsManager.TopWindow).LeftButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            // The delay setting is divided by 60 to get the hours to skip before the next sleep.
            DayController.S.SkipHours((byte)(GameSettings.S.SleepingBagMinSleepDelay / 60));

            // The delay passed, a sanctuary built at the player's feet: its sleep passes its hours too (and the player rests in it).
            SanctuaryItem item = (SanctuaryItem)ShopsManager.S.GetShopData(0).ItemsList.ToArray().First(i => i is SanctuaryItem);
            // The sanctuary is placed at the player's feet from its prefab and initialized with
            // its shop item, so it can be used without building it.
            var sanctuary = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(item.PrefabName), FPSPlayer.Instance.CachedTransform.position, Quaternion.identity)).GetComponent<Sanctuary>();
            sanctuary.Initialize(item);
            hour = DayController.S.CurrentHour;
            sanctuary.Interact();
            ConfirmSleep();
            // Besides the hours passing, a FatigueController must exist afterwards.
            Assert.True(RunUntil(() => DayController.S.CurrentHour == (hour + item.SleepData.SleepingHours) % 24 && FatigueController.Instance != null));
            Assert.True(NoException());
        }

        private static void ConfirmSleep()
        {
            // The confirmation box must be up and settled. Its right button accepts the sleep.
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && !UIWindowsManager.IsAnimating));
            ((UIMessageBox)UIWindowsManager.TopWindow).RightButton.SendMessage("OnClick");
        }

        [Fact]
        public void RainThunderAndADarkNightRunAndEnd()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            FPSPlayer fps = FPSPlayer.Instance;
            fps.StartRain(1f, 0.2f, 0.2f);
            fps.StartThunderAndLightning(1f);
            fps.StartDarkNight();
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<RainController>());
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<Lightning>());
            // Rain and lightning must both end by themselves within 5 s.
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<RainController>() == null && UnityEngine.Object.FindObjectOfType<Lightning>() == null, 5f));
            // The dark night is still on after the rain and lightning have gone.
            Assert.True(GameClient.player.PlayerData.IsDarkNight);
            Assert.True(NoException());
        }

        [Fact]
        public void ACampfireAtThePlayersFeetStaysOnAndOneBeyondSightIsSwitchedOff()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            Vector3 feet = FPSPlayer.Instance.CachedTransform.position;
            GameObject near = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Constructions/Campfire"), feet, Quaternion.identity);
            // The far campfire stands 10 units past the visibility distance, straight ahead of the
            // player.
            GameObject far = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Constructions/Campfire"), feet + Vector3.forward * (GlobalPlayerData.S.Settings.VisibilityDistance + 10f), Quaternion.identity);
            Assert.True(RunUntil(() => !far.activeSelf));
            // The extra half second shows that the near fire stays on, not just that it was on at
            // first.
            EngineHost.RunFor(0.5f);
            Assert.True(near.activeSelf);
            Assert.True(NoException());
        }

        [Fact]
        public void CannedFoodIsCookedIntoStewAtACampfire()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            Player player = GameClient.player;
            RecipeData recipe = RecipesManager.S.RecipesMap.Values.Single(r => r.Type == RecipeData.Types.CAMPFIRE);
            int foodID = recipe.RequiredIngredientsMap.Keys.Single();
            // The helper adds up the amounts of every stack with the ID, and gives 0 when the
            // inventory returns null.
            Func<int, int> count = id => player.Inventory.GetItemsByID(id)?.Sum(i => i.Amount) ?? 0;
            player.Inventory.AddClonedItem(ShopsManager.S.GetAnyShopItem(foodID).Clone(), 1);
            bool? eaten = null;
            player.UseItem(player.Inventory.GetItemsByID(foodID)[0], b => eaten = b);
            Assert.False(eaten); // canned food is not eaten as it is

            // At a campfire the HUD offers its cooking: refused while the fire is out, done over the craft time once it burns.
            var campfire = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Constructions/Campfire"), FPSPlayer.Instance.CachedTransform.position, Quaternion.identity)).GetComponent<Campfire>();
            StartNetworkMenuTests.WalkTo(campfire.CachedTransform.position); // within the quest system's trigger too
            QuestTests.DismissInfoBox();
            UICraftShortcutButton shortcut = null;
            Assert.True(RunUntil(() => (shortcut = HUD.Instance.GetComponentsInChildren<UICraftShortcutButton>().FirstOrDefault(b => b.Visible && b.CurrentRecipe == recipe)) != null));
            shortcut.onClick();
            // The refused cooking uses no food.
            Assert.Equal(1, count(foodID));
            Assert.True(Logged(Locale.Instance.Get("UI/Shop/CampfireCraftNotPossible")));
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && !UIWindowsManager.IsAnimating));
            ((UIMessageBox)UIWindowsManager.TopWindow).LeftButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            // Once initialized with a CampfireItem the fire burns. A second press then takes the
            // food at once, and the stew appears within 15 s of craft time.
            campfire.Initialize(ShopsManager.S.GetShopData(0).ItemsList.ToArray().First(i => i is CampfireItem));
            shortcut.onClick();
            Assert.Equal(0, count(foodID));
            Assert.True(RunUntil(() => count(recipe.ResultingItemID) == 1, 15f));
            Assert.True(NoException());
        }

        [Fact]
        public void OutsideTheStoryADeathLeavesTheInventoryInABagOnFile()
        {
            StartNewGameFromMenu(UIGameMenu.States.SURVIVAL, global::CommonNetwork.GameModes.SURVIVAL);
            Player player = GameClient.player;
            Item[] items = ShopsManager.S.GetShopData(0).ItemsList.ToArray();
            Item bandage = items.First(i => i.Type == Item.Types.HEALTH_KIT), firewood = items.First(i => i.Type == Item.Types.FIREWOOD);
            player.Inventory.AddClonedItem(bandage.Clone(), 2);
            player.Inventory.AddClonedItem(firewood.Clone(), 4);
            // Index 0 is the next free slot for a dropped bag, because no bag is on file yet.
            Assert.Equal(0, FPSPlayer.Instance.getAvailableDroppedInventoryIndex());

            // The death, its revival declined, drops the bag, kept on file for its recovery task.
            Vector3 fell = FPSPlayer.Instance.CachedTransform.position;
            ResurrectionWindow offer = Die(FPSPlayer.Instance);
            offer.RightButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && !UIWindowsManager.IsAnimating));
            ((UIMessageBox)UIWindowsManager.TopWindow).RightButton.SendMessage("OnClick");
            DeathWindow death = null;
            Assert.True(RunUntil(() => (death = UIWindowsManager.GetOpenedWindow<DeathWindow>()) != null && !UIWindowsManager.IsAnimating));
            Assert.Equal("Continue", death.ActionButton.Text);
            Assert.Null(player.Inventory.GetItemsByID(bandage.ID));
            TaskData recover = player.tasksManager.Tasks.Single(t => t.Type == TaskTypes.RECOVER_INVENTORY);
            // The recovery task points at the dropped bag's slot, 0, and the next free slot moves
            // on to 1.
            Assert.Equal(0, recover.UserIndex);
            Assert.Equal(1, FPSPlayer.Instance.getAvailableDroppedInventoryIndex());
            // Only the text before the message's first '{' placeholder is matched, because the
            // time left is filled in after it.
            string expiry = Locale.Instance.Get("UI/LostBagExpirationMessage").Split('{')[0]; // the HUD tells the time left
            Assert.True(RunUntil(() => HUD.Instance.MessageLabel.text.StartsWith(expiry)));
            Assert.Contains(" " + Locale.Instance.Get("UI/LostBagExpirationMessageMinutes"), HUD.Instance.MessageLabel.text);
            // No raw "UI/" key may be left in the HUD message.
            Assert.DoesNotContain("UI/", HUD.Instance.MessageLabel.text);

            // Closing the death window restarts the game at the base; back in the menu, Continue enters the level again,
            // where the bag lies where the player fell: walking into it returns the items and completes the task.
            death.ActionButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized && GameClient.S.IsAtBase && UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            // The return-to-menu confirmation is shown directly. Its right button confirms, and
            // OpenMenu then waits for the menu.
            UI.ShowReturnToMenuConfirmation();
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && !UIWindowsManager.IsAnimating));
            ((UIMessageBox)UIWindowsManager.TopWindow).RightButton.SendMessage("OnClick");
            UIGameMenu menu = StartNetworkMenuTests.OpenMenu(null);
            Assert.True(RunUntil(() => menu.RightButton.Visible && !menu.RightButton.IsDisabled));
            menu.RightButton.onClick();
            PlayerBag bag = null;
            Assert.True(RunUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized && (bag = UnityEngine.Object.FindObjectOfType<PlayerBag>()) != null));
            // The bag lies exactly where the player died.
            Assert.Equal(fell, bag.transform.position);
            StartNetworkMenuTests.WalkTo(bag.transform.position);
            // The player object is fetched again because the level was loaded again. The old
            // reference would not show the items that came back.
            player = GameClient.player; // as loaded back
            Assert.Equal(2, player.Inventory.GetItemsByID(bandage.ID).Sum(i => i.Amount));
            Assert.Equal(4, player.Inventory.GetItemsByID(firewood.ID).Sum(i => i.Amount));
            Assert.Equal(BaseTaskData.States.COMPLETED, player.tasksManager.Tasks.Single(t => t.Type == TaskTypes.RECOVER_INVENTORY).State);
            Assert.True(RunUntil(() => HUD.Instance.MessageLabel.text == Locale.Instance.Get("UI/LostBagSuccessfulRecoveryMessage")));
            Assert.DoesNotContain("UI/", HUD.Instance.MessageLabel.text);
            Assert.True(NoException());
        }

        [Fact]
        public void ASurvivalNewGameStandsAliveAndAPlayerOutOfBoundsIsBroughtBackOrKilledByAFall()
        {
            StartNewGameFromMenu(UIGameMenu.States.SURVIVAL, global::CommonNetwork.GameModes.SURVIVAL);
            FPSPlayer fps = FPSPlayer.Instance;
            GameSettings settings = GameSettings.S;
            Assert.True(RunUntil(() => LoadingScreenController.Instance == null));
            EngineHost.RunFor(5f);
            Assert.Equal(GameClient.player.PlayerData.MaxHP, fps.hitPoints);

            // Pushed below the ground but within the rays' reach, the player is put back on it; pushed far below, the
            // first miss waits the time limit and the second kills the player by a fall.
            fps.CachedTransform.position = new Vector3(0f, -settings.PlayerOutOfBoundsCheckRayDistance, 0f);
            // A player just below the ground, within the rays' reach, is put back above it within
            // two check periods.
            Assert.True(RunUntil(() => fps.CachedTransform.position.y > 0f, 2f * settings.PlayerOutOfBoundsCheckPeriod));
            fps.CachedTransform.position = new Vector3(0f, -3f * settings.PlayerOutOfBoundsCheckRayDistance, 0f);
            // After one check period plus half the time limit, the player far below is still
            // alive.
            EngineHost.RunFor(settings.PlayerOutOfBoundsCheckPeriod + 0.5f * settings.PlayerOutOfBoundsCheckTimeLimit);
            Assert.True(fps.hitPoints > 0f);
            // The fall kills the player within one more time limit. With a period of 1 s and a
            // limit of 4 s, the player is alive at 3 s and dead by about 7 s.
            Assert.True(RunUntil(() => fps.hitPoints <= 0f && fps.LastDeathReason == DeathReason.FALL, settings.PlayerOutOfBoundsCheckTimeLimit));
            Assert.True(NoException());
        }

        /// <summary>The menu's new game on the first map of the mode's state (the mode opened by the story's days survived up
        /// to its setting), until the player is ready and no window is up.</summary>
        private void StartNewGameFromMenu(UIGameMenu.States state, global::CommonNetwork.GameModes mode)
        {
            // Adventure mode uses the adventure unlock day, and any other mode uses the survival
            // unlock day.
            UIGameMenu menu = SurviveDaysAndOpenTheMenu(mode == global::CommonNetwork.GameModes.ADVENTURE ? GameSettings.S.AdventureModeUnlockDay : GameSettings.S.SurvivalModeUnlockDay);
            StartNetworkMenuTests.Click(menu, state);
            // The wait lasts until the click has really switched the game mode and the new-game
            // button is shown.
            Assert.True(RunUntil(() => GlobalPlayerData.S.CurrentGameMode == mode && menu.LeftButton.Visible));
            menu.LeftButton.onClick();
            Assert.True(RunUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized && UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
        }

        [Fact]
        public void TheLevelsLoadingScreenIsRemovedOnceTheLevelIsSetUp()
        {
            StartInStoryLevel();
            // The loading screen must be seen first, so its later removal is more than it never
            // having appeared.
            Assert.True(RunUntil(() => LoadingScreenController.Instance != null));
            Assert.True(RunUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized));
            Assert.True(RunUntil(() => LoadingScreenController.Instance == null));
            // No LoadingScreenController object may be left in the scene, not only its Instance.
            Assert.Null(UnityEngine.Object.FindObjectOfType<LoadingScreenController>());
            Assert.True(NoException());
        }

        private static ResurrectionWindow Die(FPSPlayer fps)
        {
            // Damage equal to the current HP brings it to exactly 0, which opens the resurrection
            // offer.
            fps.ApplyDamage(null, fps.hitPoints, DamageType.NOTYPE, DeathReason.MONSTER, false);
            ResurrectionWindow offer = null;
            Assert.True(RunUntil(() => (offer = UIWindowsManager.GetOpenedWindow<ResurrectionWindow>()) != null && !UIWindowsManager.IsAnimating));
            EngineHost.RunFor(1.1f); // its buttons take input after a second
            return offer;
        }
    }
}
