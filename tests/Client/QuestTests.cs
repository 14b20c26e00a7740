using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class QuestTests : ClientHost
    {
        [Fact]
        public void TheFirstPrimaryQuestIsTakenAtItsTriggerAndFindingItsItemsCompletesItWithRewardAndJournalEntry()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            Player player = GameClient.player;
            QuestTaskDescriptor descriptor = QuestTasksSettings.S.GetDescriptors(GlobalPlayerData.S.CurrentMapID).Single(d => d.IsPrimaryQuest);
            Assert.Equal(TaskTypes.FIND_ITEM, descriptor.TaskType);
            // Quests stay off in the story until the player walks into the quest system's activation trigger.
            EngineHost.RunFor(0.5f);
            Assert.Empty(player.tasksManager.QuestTasks);

            // The trigger as the map's spawner loads it; the player (on the player layer) steps in and the quest is taken.
            GameObject triggerObject = new GameObject("QuestSystemActivation");
            triggerObject.AddComponent<BoxCollider>().isTrigger = true;
            triggerObject.AddComponent<QuestSystemActivationTrigger>().IsLoaded = true;
            triggerObject.SendMessage("OnTriggerEnter", FPSPlayer.Instance.Collision);
            Assert.True(player.PlayerData.AreQuestTasksAllowed);
            QuestTaskData quest = player.tasksManager.QuestTasks.Single();
            Assert.Equal(descriptor.QuestTaskID, quest.ID);
            Assert.True(quest.IsTaken && quest.IsPrimaryQuest);
            Assert.Equal(BaseTaskData.States.ACTIVE, quest.State);
            // The HUD shows its description in an info box; the player reads it and presses OK.
            Assert.Equal(quest.Description, DismissInfoBox());

            // The items it asks for are picked up in the level; the quest is completed.
            int pooled = player.PlayerData.PooledSkillPoints;
            int journalEntries = player.PlayerData.LogEntriesList.size;
            PickupObject pickup = new GameObject("quest item").AddComponent<PickupObject>();
            Item item = ShopsManager.S.GetAnyShopItem(descriptor.TargetID).Clone();
            item.Amount = descriptor.TargetObjectsCount;
            pickup.SetItemData(item);
            pickup.TryToPickItem();
            Assert.Equal(BaseTaskData.States.COMPLETED, quest.State);
            Assert.True(player.PlayerData.IsQuestTaskCompleted(quest.ID));
            Assert.True(GlobalPlayerData.S.WasStoryQuestEverCompleted(quest.ID));
            Assert.Equal(journalEntries, player.PlayerData.LogEntriesList.size);

            // The HUD reports it in an info box; the journal gets the quest's description and its conclusion, and once the player
            // presses OK the reward's skill points go to the pool paid at the next report and the quest leaves the list.
            Assert.EndsWith(Locale.Instance.Get("QuestTasks/STORY_FIND_CLOTH/CompletionMessage"), DismissInfoBox());
            Assert.True(RunUntil(() => player.tasksManager.QuestTasks.Count == 0));
            Assert.Equal(pooled + descriptor.SkillPoints, player.PlayerData.PooledSkillPoints);
            Assert.Equal(journalEntries + 2, player.PlayerData.LogEntriesList.size);
            Assert.DoesNotContain(EngineHost.LogLines.ToArray().SkipWhile(l => !l.Contains("host: level 'story' loaded")), l => l.StartsWith("[Exception]"));
        }

        /// <summary>Waits for the info box, presses its OK button and gives its message.</summary>
        internal static string DismissInfoBox()
        {
            UIInfoBox box = null;
            Assert.True(RunUntil(() => (box = UIWindowsManager.TopWindow as UIInfoBox) != null && !UIWindowsManager.IsAnimating));
            string message = box.MessageLabel.text;
            box.ActionButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => box == null && !UIWindowsManager.IsAnimating));
            return message;
        }
    }
}
