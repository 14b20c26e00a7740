/*
 * Counts the player's quest tasks that come from the NPC chosen by ID and passes the count to the
 * base comparison. Primary quests are skipped unless AllowPrimaryQuests is set. Tasks with no
 * descriptor in the quest settings are also skipped. The settings and the player are cached on
 * first use, and only the primary-quest flag is added to cloning and saving.
 */
using System.IO;
using UnityEngine;

namespace Helper
{
    public class TakenQuestGiverQuestCountCondition : ValueComparisonConditionWithID
    {
        public bool AllowPrimaryQuests;
        private NPCIdentifiers npcIdentifiers;
        private QuestTasksSettings questTasksSettings;
        private Player player;
        public TakenQuestGiverQuestCountCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override IdentifiersBase GetIdentifiers()
        {
            if (npcIdentifiers == null)
                npcIdentifiers = NPCIdentifiers.S;
            return npcIdentifiers;
        }
        protected override void cloneCondition(Condition newCondition)
        {
            base.cloneCondition(newCondition);
            TakenQuestGiverQuestCountCondition con = (TakenQuestGiverQuestCountCondition)newCondition;
            con.AllowPrimaryQuests = AllowPrimaryQuests;
        }
        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            writer.Write(AllowPrimaryQuests);
        }
        public override void Load(BinaryReader reader)
        {
            base.Load(reader);
            AllowPrimaryQuests = reader.ReadBoolean();
        }
        protected override float GetCurrentValue()
        {
            int value = 0;
            if (player == null)
                player = GameClient.player;
            if (questTasksSettings == null)
                questTasksSettings = QuestTasksSettings.S;
            foreach (var taskData in player.tasksManager.QuestTasks)
            {
                if ((!AllowPrimaryQuests) && (taskData.IsPrimaryQuest))
                    continue;
                QuestTaskDescriptor questTaskDescriptor = questTasksSettings.GetQuestDescriptor(taskData.ID);
                if (questTaskDescriptor == null)
                    continue;
                // A task counts when its descriptor names this quest giver. With ID -1, any
                // non-primary task also counts, so three non-primary tasks give 3.
                if ((questTaskDescriptor.QuestGiverID == ID) || ((ID == -1) && !taskData.IsPrimaryQuest))
                    value++;
            }
            return value;
        }
    }
}
