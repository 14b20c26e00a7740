using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class QuestGiverTests : ClientHost
    {
        [Fact]
        public void AQuestGiversOptionalQuestIsTakenAndACollectedItemProgressesBothQuestsAndTheChallenge()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            int logged = EngineHost.LogLines.Count;
            Player player = GameClient.player;
            GameObject activation = new GameObject("QuestSystemActivation");
            activation.AddComponent<BoxCollider>().isTrigger = true;
            activation.AddComponent<QuestSystemActivationTrigger>().IsLoaded = true;
            activation.SendMessage("OnTriggerEnter", FPSPlayer.Instance.Collision);
            QuestTaskData primary = player.tasksManager.QuestTasks.Single();
            QuestTests.DismissInfoBox();

            // The player walks up to the hermit: the HUD offers his quest; the player takes it.
            GameObject hermit = new GameObject("Hermit");
            hermit.AddComponent<BoxCollider>().isTrigger = true;
            hermit.AddComponent<QuestGiver>().QuestGiverID = 1550;
            hermit.SendMessage("OnTriggerEnter", FPSPlayer.Instance.Collision);
            QuestTaskDescriptor offered = QuestTasksSettings.S.GetQuestDescriptor(2);
            Assert.True(RunUntil(() => HUD.Instance.NightMessageButton.Visible && HUD.Instance.NightMessageButton.UserData == offered));
            HUD.Instance.NightMessageButton.SendMessage("OnClick");
            QuestTaskData optional = player.tasksManager.QuestTasks.Single(q => q.ID == 2);
            Assert.True(optional.IsTaken && !optional.IsPrimaryQuest);
            Assert.Equal(BaseTaskData.States.ACTIVE, optional.State);

            // The story's challenge (find cloth in time) and global task (craft a bandage) are on too.
            Assert.True(RunUntil(() => player.tasksManager.ChallengeTasks.Any(t => t.ID == 1550) && player.tasksManager.GlobalTasks.Any(t => t.ID == 1550)));
            ChallengeTaskData challenge = player.tasksManager.ChallengeTasks.Single(t => t.ID == 1550);

            // A piece of cloth counts for both quests and the challenge.
            PickupObject pickup = new GameObject("cloth").AddComponent<PickupObject>();
            Item cloth = ShopsManager.S.GetAnyShopItem(offered.TargetID).Clone();
            cloth.Amount = 1;
            pickup.SetItemData(cloth);
            pickup.TryToPickItem();
            Assert.Equal(1, primary.CurrentAmount);
            Assert.Equal(1, optional.CurrentAmount);
            Assert.Equal(1, challenge.CurrentAmount);
            Assert.Equal("Find 2 pieces of cloth in time", challenge.Description);

            Assert.DoesNotContain(EngineHost.LogLines.Skip(logged), l => l.StartsWith("[Exception]") || l.StartsWith("[Error]"));
        }
    }
}
