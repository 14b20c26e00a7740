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

            // The player (on the player layer) steps into the level's activation trigger, which the map's spawner loaded: the quest is taken.
            UnityEngine.Object.FindObjectOfType<QuestSystemActivationTrigger>().SendMessage("OnTriggerEnter", FPSPlayer.Instance.Collision);
            Assert.True(player.PlayerData.AreQuestTasksAllowed);
            QuestTaskData quest = player.tasksManager.QuestTasks.Single();
            Assert.Equal(descriptor.QuestTaskID, quest.ID);
            Assert.True(quest.IsTaken && quest.IsPrimaryQuest);
            Assert.Equal(BaseTaskData.States.ACTIVE, quest.State);
            // The HUD shows its description in an info box; the player reads it and presses OK.
            Assert.Equal(quest.Description, DismissInfoBox());

            // The items it asks for are taken from the level's code-locked box: its other item counts nothing, the cloth completes it.
            int pooled = player.PlayerData.PooledSkillPoints;
            int journalEntries = player.PlayerData.LogEntriesList.size;
            InventoryWindow box = OpenLevelBox();
            TakeFromBox(box, i => i.ID != descriptor.TargetID);
            Assert.Equal(0, quest.CurrentAmount);
            TakeFromBox(box, i => i.ID == descriptor.TargetID);
            Assert.Equal(descriptor.TargetObjectsCount, quest.CurrentAmount);
            box.CloseButton.SendMessage("OnClick");
            Assert.Equal(BaseTaskData.States.COMPLETED, quest.State);
            Assert.True(player.PlayerData.IsQuestTaskCompleted(quest.ID));
            Assert.True(GlobalPlayerData.S.WasStoryQuestEverCompleted(quest.ID));
            Assert.Equal(journalEntries, player.PlayerData.LogEntriesList.size);

            // The HUD reports it in an info box; the journal gets the quest's description and its conclusion, and once the player
            // presses OK the reward's skill points go to the pool paid at the next report and the quest leaves the list.
            Assert.EndsWith(Locale.Instance.Get("QuestTasks/STORY_FIND_CLOTH/CompletionMessage"), DismissInfoBox());
            Assert.True(RunUntil(() => player.tasksManager.QuestTasks.Count == 0));
            Assert.Equal(pooled + descriptor.SkillPoints, player.PlayerData.PooledSkillPoints);
            // It is the story's last primary quest: the story is reported completed.
            Assert.True(Logged("AppsFlyer: event Story mode completed"));
            Assert.Equal(journalEntries + 2, player.PlayerData.LogEntriesList.size);
            // The journal's log tab shows the quest's description as the quest builds it, not its template.
            HUD.Instance.OpenLogWindow();
            GlobalTasksWindow journal = LevelWindowsTests.Opened<GlobalTasksWindow>();
            Assert.Contains(journal.LogListView.GetComponentsInChildren<UILogItem>(), i => i.TextLabel.text == descriptor.GenerateTask(player, false).Description);
            Assert.DoesNotContain(EngineHost.LogLines.ToArray().SkipWhile(l => !l.Contains("host: level 'story' loaded")), l => l.StartsWith("[Exception]"));
        }

        [Fact]
        public void TheHermitsNextQuestNamesTheInfectedWhoseKeywordOpensItsInfoWindowAndKillingItCompletesTheQuest()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            Player player = GameClient.player;
            QuestGiver hermit = UnityEngine.Object.FindObjectsOfType<QuestGiver>().Single(g => g.QuestGiverID == 1550);
            QuestTaskData TakeHermitsQuest(int id)
            {
                StartNetworkMenuTests.WalkTo(hermit.transform.position);
                Assert.True(RunUntil(() => HUD.Instance.NightMessageButton.Visible && HUD.Instance.NightMessageButton.UserData == QuestTasksSettings.S.GetQuestDescriptor(id)));
                HUD.Instance.NightMessageButton.SendMessage("OnClick");
                DismissInfoBox();
                return player.tasksManager.QuestTasks.Single(q => q.ID == id);
            }
            // With quests on, the hermit's cloth quest is done with the level box's cloth (as is the first quest); the player, back
            // from the box, is given his next one.
            UnityEngine.Object.FindObjectOfType<QuestSystemActivationTrigger>().SendMessage("OnTriggerEnter", FPSPlayer.Instance.Collision);
            DismissInfoBox();
            TakeHermitsQuest(2);
            InventoryWindow box = OpenLevelBox();
            TakeFromBox(box, i => i.ID == QuestTasksSettings.S.GetQuestDescriptor(2).TargetID);
            box.CloseButton.SendMessage("OnClick");
            DismissInfoBox();
            Assert.True(RunUntil(() => player.PlayerData.IsQuestTaskCompleted(2)));
            hermit.SendMessage("OnTriggerExit", FPSPlayer.Instance.Collision); // the player left him for the box
            QuestTaskData quest = TakeHermitsQuest(3);
            Assert.Equal(TaskTypes.KILL_MOB, quest.Type);

            // The HUD's task details hold the keyword of the mob its description names; a tap opens that mob's window.
            HUD.Instance.ActiveTaskCheckButton.SendMessage("OnClick");
            MobInfoControl keyword = HUD.Instance.GetComponentsInChildren<MobInfoControl>().Single(k => k.MobID == quest.TargetID);
            keyword.SendMessage("OnClick");
            MobInfoWindow info = LevelWindowsTests.Opened<MobInfoWindow>();
            Assert.Equal("Infected", info.MobTitleLabel.text);
            Assert.Contains("Infected", quest.Description);
            info.CloseButton.SendMessage("OnClick");

            // The player kills the level's Infected: the quest is done.
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectsOfType<CharacterDamage>().Any(c => c.ID == quest.TargetID)));
            UnityEngine.Object.FindObjectsOfType<CharacterDamage>().First(c => c.ID == quest.TargetID).ApplyDamage(1000f, Vector3.zero, null, Debuffs.DamageType.PHYSICAL, 0f, true);
            Assert.Equal(1, quest.CurrentAmount);
            Assert.True(RunUntil(() => player.PlayerData.IsQuestTaskCompleted(quest.ID)));
            Assert.DoesNotContain(EngineHost.LogLines.ToArray().SkipWhile(l => !l.Contains("host: level 'story' loaded")), l => l.StartsWith("[Exception]") || l.StartsWith("[Error]"));
        }

        /// <summary>The player walks up to the level's code-locked box and opens it with its code: the box's items show beside the inventory.</summary>
        internal static InventoryWindow OpenLevelBox()
        {
            WarehouseTrigger box = UnityEngine.Object.FindObjectOfType<WarehouseTrigger>();
            LevelWindowsTests.EnterCode(LevelWindowsTests.OpenCodeLock(box), box.Code);
            return LevelWindowsTests.Opened<InventoryWindow>();
        }

        /// <summary>Takes the box's item that matches into the inventory.</summary>
        internal static void TakeFromBox(InventoryWindow box, Func<Item, bool> which)
        {
            EngineHost.RunFrame(); // the list is made anew; the old buttons go at the frame's end
            box.WarehouseItemsGroup.GetComponentsInChildren<UICustomButton>().First(b => which((Item)b.UserData)).SendMessage("OnClick");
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
