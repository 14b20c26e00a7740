using CommonNetwork;
using Debuffs;
using Run;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class TutorialTests : ClientHost
    {
        [Fact]
        public void ANewPlayerPlaysTheTutorialToItsEndIsPaidOnceAndCarriesItsInventoryIntoTheStoryOnceThenStartsAtTheMenu()
        {
            // No save: the launcher sends the player into the tutorial's level.
            EnterTheTutorial();
            Player player = GameClient.player;
            int crystals = GlobalPlayerData.S.GetCurrency(CurrencyType.CRYSTALS), points = GlobalPlayerData.S.GetCurrency(CurrencyType.SKILL_POINTS), tokens = GlobalPlayerData.S.GetCurrency(CurrencyType.GOLD_TOKENS);

            // A few steps ahead it walks into the quest system's trigger of the map's spawn file: the first quest, the cloth
            // the spawner laid out ahead, which the player walks to and picks up.
            StartNetworkMenuTests.WalkTo(new Vector3(0f, 0f, 2f));
            QuestTaskData cloth = player.tasksManager.QuestTasks.Single();
            Assert.Equal(cloth.Description, QuestTests.DismissInfoBox());
            PickupObject[] pickups = null;
            Assert.True(RunUntil(() => (pickups = UnityEngine.Object.FindObjectsOfType<PickupObject>().Where(p => p.GetItemData().ID == cloth.TargetID).ToArray()).Length == 2));
            foreach (PickupObject pickup in pickups)
                if (pickup != null) // unless taken with the other, lying within reach of it
                {
                    StartNetworkMenuTests.WalkTo(pickup.transform.position);
                    Assert.True(RunUntil(() => pickup == null));
                }
            Assert.EndsWith(UI.GetQuestCompletionMessage(cloth.ID), QuestTests.DismissInfoBox());

            // The next, the final one: a bandage, which the player crafts from the cloth with the HUD's shortcut.
            QuestTaskData bandage = null;
            Assert.True(RunUntil(() => (bandage = player.tasksManager.QuestTasks.SingleOrDefault(q => q.ID != cloth.ID)) != null));
            Assert.True(QuestTasksSettings.S.GetQuestDescriptor(bandage.ID).IsFinalPrimaryQuest);
            Assert.Equal(bandage.Description, QuestTests.DismissInfoBox());
            RecipeData recipe = RecipesManager.S.RecipesMap.Values.Single(r => r.ResultingItemID == bandage.TargetID);
            UICraftShortcutButton shortcut = null;
            Assert.True(RunUntil(() => (shortcut = HUD.Instance.GetComponentsInChildren<UICraftShortcutButton>().FirstOrDefault(b => b.Visible && b.CurrentRecipe == recipe)) != null));
            shortcut.SendMessage("OnClick");
            Assert.True(RunUntil(() => bandage.State == BaseTaskData.States.COMPLETED, 15f));
            var carried = new[] { player.Inventory.GetTotalAmount(cloth.TargetID), player.Inventory.GetTotalAmount(bandage.TargetID) };
            Assert.EndsWith(UI.GetQuestCompletionMessage(bandage.ID), QuestTests.DismissInfoBox());

            // Its end pays the finishing rewards (and the quests' points) and shows the flashback, after which the story begins
            // with what the player carried, once, and no intro; the rewards are not paid again.
            Assert.True(RunUntil(() => HUD.Instance.IsNonDefaultFlashBackPlaying()));
            Assert.True(RunUntil(() => Logged("host: level 'story' loaded") && FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized, 30f));
            EngineHost.RunFor(1f);
            Assert.Equal(GameModes.STORY, GlobalPlayerData.S.CurrentGameMode);
            Assert.False(MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID).IsLocked());
            Assert.Null(UIWindowsManager.TopWindow);
            Assert.Equal(carried, new[] { GameClient.player.Inventory.GetTotalAmount(cloth.TargetID), GameClient.player.Inventory.GetTotalAmount(bandage.TargetID) });
            Assert.Equal(new[] { crystals + 20, points + 10 + 10, tokens + 2 },
                new[] { CurrencyType.CRYSTALS, CurrencyType.SKILL_POINTS, CurrencyType.GOLD_TOKENS }.Select(GlobalPlayerData.S.GetCurrency));
            Assert.DoesNotContain(EngineHost.LogLines.ToArray(), l => l.StartsWith("[Exception]") || l.StartsWith("[Error]") || l.Contains("No loadable data")
                || l.Contains("can't be loaded") || l.Contains("QuestTasks/") || l.Contains("UI/"));

            // The next start opens the menu.
            using (StartAgainAtTheMenu())
                Assert.False(Logged("host: level '"));
        }

        private static bool NoException() => !EngineHost.LogLines.ToArray().Any(l => l.StartsWith("[Exception]") || l.StartsWith("[Error]"));

        /// <summary>A new player, sent into the tutorial by the launcher, until the player is ready and no window is up.</summary>
        private void EnterTheTutorial()
        {
            StartAsTheLauncherRoutes();
            Assert.True(RunUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized && UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            Assert.Equal(GameModes.TUTORIAL, GlobalPlayerData.S.CurrentGameMode);
        }

        /// <summary>The client quit and started again in the same folder, as a new process, until the launcher's menu is up.</summary>
        private GameHost StartAgainAtTheMenu()
        {
            EngineHost.Quit();
            AsANewProcess();
            ForgetTheGameClient();
            var restarted = new GameHost(Host.Root);
            StartAsTheLauncherRoutes(restarted);
            Assert.True(RunUntil(() => UIGameMenu.Instance != null && UIGameMenu.Instance.CurrentState != UIGameMenu.States.NONE));
            return restarted;
        }

        /// <summary>Presses the pause menu's item of that text.</summary>
        internal static void Press(UIIngameMenuWindow menu, string item) =>
            menu.MenuButtonsGroup.GetComponentsInChildren<UICustomButton>().Single(b => b.Text == Locale.Instance.Get(item)).SendMessage("OnClick");

        /// <summary>The pause menu's settings, their restart: gives the question asked, answered Yes.</summary>
        internal static string Restart(UIIngameMenuWindow pauseMenu)
        {
            Press(pauseMenu, "UI/IngameMenu/SettingsWindow");
            LevelWindowsTests.Opened<SettingsWindow>().SuicideButton.SendMessage("OnClick");
            UIMessageBox box = LevelWindowsTests.Opened<UIMessageBox>();
            string question = UIMessageBox.settings.Message;
            box.RightButton.SendMessage("OnClick");
            return question;
        }

        [Fact]
        public void ReturnToMenuInTheTutorialSkipsItAndTheNextStartOpensTheMenu()
        {
            EnterTheTutorial();
            HUD.Instance.PauseButton.SendMessage("OnClick");
            Press(LevelWindowsTests.Opened<UIIngameMenuWindow>(), "UI/Settings/ReturnToMenu");
            UIMessageBox box = LevelWindowsTests.Opened<UIMessageBox>();
            Assert.Equal("Skip the tutorial?", UIMessageBox.settings.Message);
            box.RightButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => Application.loadedLevelName == "start" && GameLauncher.InstanceGameObject != null));
            GlobalPlayerData data = GlobalPlayerData.S;
            Assert.True(data.PlayerSkippedTutorial && data.WasTutorialModeCompleted && data.IsCurrentTutorialModeCompleted);
            Assert.Equal(MapsDescriptions.S.GetFirstMapByMode(GameModes.STORY).ID, data.CurrentMapID);
            Assert.True(NoException());

            // Started again in the same folder, the launcher opens the menu, not the tutorial.
            using (StartAgainAtTheMenu())
            {
                EngineHost.RunFor(1f);
                Assert.Equal("start", Application.loadedLevelName);
                Assert.Equal(GameModes.STORY, GlobalPlayerData.S.CurrentGameMode); // the menu has the story selected
                // The tutorial's entry, selected, says it is completed.
                StartNetworkMenuTests.Click(UIGameMenu.Instance, UIGameMenu.States.STORY, MapsDescriptions.S.GetFirstMapByMode(GameModes.TUTORIAL).ID);
                Assert.True(RunUntil(() => UIGameMenu.Instance.TutorialCompletionLabel.Visible));
                Assert.Equal("Tutorial completed", UIGameMenu.Instance.TutorialCompletionLabel.text);
                Assert.True(NoException());
            }
        }

        [Fact]
        public void RestartInTheTutorialAsksTheStorysQuestionOffersItsCheckpointAndStartsItOverWithoutItsDeaths()
        {
            EnterTheTutorial();
            StartNetworkMenuTests.WalkTo(new Vector3(0f, 0f, 2f)); // the first quest, the tutorial's checkpoint
            QuestTests.DismissInfoBox();
            // A death in the tutorial is counted, and the player revived where he fell.
            FPSPlayer fps = FPSPlayer.Instance;
            fps.ApplyDamage(null, fps.hitPoints, DamageType.NOTYPE, DeathReason.MONSTER, false);
            Assert.True(RunUntil(() => GlobalPlayerData.S.TutorialModeCurrentDeathsCount == 1 && fps.hitPoints > 0f && UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));

            // Its restart offers the checkpoint by its task's title; starting over resets the tutorial's checkpoint and deaths.
            HUD.Instance.PauseButton.SendMessage("OnClick");
            Assert.Equal("Restart from the last checkpoint?", Restart(LevelWindowsTests.Opened<UIIngameMenuWindow>()));
            UIMessageBox box = null;
            Assert.True(RunUntil(() => (box = UIWindowsManager.TopWindow as UIMessageBox) != null && UIMessageBox.settings.RightButtonText == "Load checkpoint" && !UIWindowsManager.IsAnimating, 10f));
            Assert.StartsWith("Restart from the checkpoint at the task ", UIMessageBox.settings.Message);
            Assert.Contains("]Cloth[-]", UIMessageBox.settings.Message);
            box.LeftButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance != fps && FPSPlayer.Instance.IsInitialized, 30f));
            Assert.Equal(GameModes.TUTORIAL, GlobalPlayerData.S.CurrentGameMode);
            Assert.Equal(0, GlobalPlayerData.S.TutorialModeCurrentDeathsCount);
            Assert.Equal(-1, GlobalPlayerData.S.TutorialModeCheckpointActiveTaskID);
            Assert.True(NoException());
        }
    }
}
