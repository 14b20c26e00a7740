using CommonNetwork;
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
            StartAsTheLauncherRoutes();
            Assert.True(RunUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized && UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            Assert.Equal(GameModes.TUTORIAL, GlobalPlayerData.S.CurrentGameMode);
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
            {
                StartNetworkMenuTests.WalkTo(pickup.transform.position);
                pickup.TryToPickItem();
            }
            Assert.EndsWith(UI.GetQuestCompletionMessage(cloth.ID), QuestTests.DismissInfoBox());

            // The next, the final one: a bandage, which the player crafts from the cloth.
            QuestTaskData bandage = null;
            Assert.True(RunUntil(() => (bandage = player.tasksManager.QuestTasks.SingleOrDefault(q => q.ID != cloth.ID)) != null));
            Assert.True(QuestTasksSettings.S.GetQuestDescriptor(bandage.ID).IsFinalPrimaryQuest);
            Assert.Equal(bandage.Description, QuestTests.DismissInfoBox());
            RecipeData recipe = RecipesManager.S.RecipesMap.Values.Single(r => r.ResultingItemID == bandage.TargetID);
            HUD.Instance.StartItemCrafting(recipe, ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID));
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
            EngineHost.Quit();
            ForgetTheGameClient();
            EngineHost.Reset();
            ForgetLastRun(typeof(ServerConnection), typeof(ServerTime), typeof(GlobalPlayerData), typeof(ServerCurrencyStatisticsManager));
            StartupNetworkSyncronization.Reset();
            using (var restarted = new GameHost(Host.Root))
            {
                StartAsTheLauncherRoutes(restarted);
                Assert.True(RunUntil(() => UIGameMenu.Instance != null && UIGameMenu.Instance.CurrentState != UIGameMenu.States.NONE));
                Assert.False(Logged("host: level '"));
            }
        }
    }
}
