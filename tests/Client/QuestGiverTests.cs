using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class QuestGiverTests : ClientHost
    {
        [Fact]
        public void AQuestGiversOptionalQuestIsTakenAndACollectedItemProgressesBothQuestsAndTheChallengeAndACraftTheGlobalTask()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            int logged = EngineHost.LogLines.Count;
            Player player = GameClient.player;
            UnityEngine.Object.FindObjectOfType<QuestSystemActivationTrigger>().SendMessage("OnTriggerEnter", FPSPlayer.Instance.Collision);
            QuestTaskData primary = player.tasksManager.QuestTasks.Single();
            QuestTests.DismissInfoBox();

            // The player walks up to the level's hermit: the HUD offers his quest for some seconds; the player takes it.
            StartNetworkMenuTests.WalkTo(UnityEngine.Object.FindObjectsOfType<QuestGiver>().Single(g => g.QuestGiverID == 1550).transform.position);
            QuestTaskDescriptor offered = QuestTasksSettings.S.GetQuestDescriptor(2);
            EngineHost.RunFor(2f);
            Assert.True(HUD.Instance.NightMessageButton.Visible && HUD.Instance.NightMessageButton.UserData == offered);
            HUD.Instance.NightMessageButton.SendMessage("OnClick");
            QuestTaskData optional = player.tasksManager.QuestTasks.Single(q => q.ID == 2);
            Assert.True(optional.IsTaken && !optional.IsPrimaryQuest);
            Assert.Equal(BaseTaskData.States.ACTIVE, optional.State);
            Assert.Equal(optional.Description, QuestTests.DismissInfoBox());

            // The story's challenge (find cloth in time) and global task (craft a bandage) are on too.
            Assert.True(RunUntil(() => player.tasksManager.ChallengeTasks.Any(t => t.ID == 1550) && player.tasksManager.GlobalTasks.Any(t => t.ID == 1550)));
            ChallengeTaskData challenge = player.tasksManager.ChallengeTasks.Single(t => t.ID == 1550);
            GlobalTaskData global = player.tasksManager.GlobalTasks.Single(t => t.ID == 1550);

            // The cloth of the level's box counts for both quests and the challenge.
            InventoryWindow box = QuestTests.OpenLevelBox();
            QuestTests.TakeFromBox(box, i => i.ID == offered.TargetID);
            Assert.Equal(2, primary.CurrentAmount);
            Assert.Equal(2, optional.CurrentAmount);
            Assert.Equal(2, challenge.CurrentAmount);
            Assert.Equal("Find 2 pieces of cloth in time", challenge.Description);
            box.CloseButton.SendMessage("OnClick");
            QuestTests.DismissInfoBox(); // the primary quest is completed
            // So is the hermit's: its completion message reads as text on the HUD, and stays up for a readable time.
            Assert.True(RunUntil(() => HUD.Instance.InfoMessageLabel.Visible && HUD.Instance.InfoMessageLabel.text.EndsWith(UI.GetQuestCompletionMessage(2))));
            EngineHost.RunFor(2f);
            Assert.True(HUD.Instance.InfoMessageLabel.Visible && HUD.Instance.InfoMessageLabel.text.EndsWith(UI.GetQuestCompletionMessage(2)));
            Assert.DoesNotContain(HUD.Instance.GetComponentsInChildren<UILabel>(), l => l.text.Contains("QuestTasks/"));
            Assert.DoesNotContain(optional, player.tasksManager.QuestTasks);

            // The player crafts a bandage from the cloth: the global task advances.
            RecipeData bandage = RecipesManager.S.RecipesMap.Values.First(r => r.ResultingItemID == global.TargetID);
            Assert.Equal(0, global.CurrentAmount);
            HUD.Instance.StartItemCrafting(bandage, ShopsManager.S.GetAnyShopItem(bandage.ResultingItemID));
            Assert.True(RunUntil(() => global.CurrentAmount == 1, 15f));
            Assert.True(RunUntil(() => HUD.Instance.InfoMessageLabel.Visible && HUD.Instance.InfoMessageLabel.text == "Task completed: Craft a bandage"));
            EngineHost.RunFor(2f);
            Assert.True(HUD.Instance.InfoMessageLabel.Visible && HUD.Instance.InfoMessageLabel.text == "Task completed: Craft a bandage");

            // The journal's log gives the hermit's quest's completion as text too.
            HUD.Instance.OpenLogWindow();
            UILogItem[] log = LevelWindowsTests.Opened<GlobalTasksWindow>().LogListView.GetComponentsInChildren<UILogItem>();
            Assert.Contains(log, i => i.TextLabel.text == UI.GetQuestCompletionMessage(2));
            Assert.DoesNotContain(log, i => i.TextLabel.text.Contains("QuestTasks/"));

            Assert.DoesNotContain(EngineHost.LogLines.Skip(logged), l => l.StartsWith("[Exception]") || l.StartsWith("[Error]"));
        }
    }
}
