/*
 * Counts quest tasks in State and hands the count to the base comparison. The count can be limited
 * to one task ID and to the location where the task was taken. Evaluate resolves LocationName to
 * an ID before comparing, and -1 in either ID field means no filter. Save writes the name, the
 * task ID and then the state byte, and Load reads them back in that order.
 */
using System.IO;

namespace Helper
{
    public class QuestTasksCountCondition : ValueComparisonCondition
    {
        public BaseTaskData.States State;
        private Player player;
        private LocationsManager locationsManager;
        public string LocationName = string.Empty;
        public int QuestTaskID = -1;
        private int locationID = -1;
        public QuestTasksCountCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override bool Evaluate(bool bDryRun)
        {
            // An unresolved name leaves locationID at -1, so counting runs without a location
            // filter and the lookup repeats on the next call.
            if (locationID == -1)
            {
                if (locationsManager == null)
                    locationsManager = LocationsManager.S;
                LocationData locationData = locationsManager.FindLocationData(LocationName);
                if (locationData != null)
                    locationID = locationData.ID;
            }
            return base.Evaluate(bDryRun);
        }
        protected override float GetCurrentValue()
        {
            int value = 0;
            if (player == null)
                player = GameClient.player;
            // A completed task recorded in the player data counts as 1 without any scan, so the
            // location filter does not apply to it.
            if ((QuestTaskID >= 0) && (State == BaseTaskData.States.COMPLETED) && player.PlayerData.IsQuestTaskCompleted(QuestTaskID))
            {
                value++;
            }
            else
            {
                // Otherwise, each taken task in the wanted state is counted if it passes the ID
                // and location filters. Two such tasks with no filters give 2.
                foreach (var taskData in player.tasksManager.QuestTasks)
                {
                    if (taskData.IsTaken && (taskData.State == State))
                        if ((QuestTaskID == -1) || (taskData.ID == QuestTaskID))
                            if ((locationID == -1) || (taskData.TakenLocationID == locationID))
                                value++;
                }
            }
            return value;
        }
        protected override void cloneCondition(Condition newCondition)
        {
            base.cloneCondition(newCondition);
            QuestTasksCountCondition con = (QuestTasksCountCondition)newCondition;
            con.LocationName = LocationName;
            con.State = State;
            con.QuestTaskID = QuestTaskID;
        }
        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            writer.Write(LocationName);
            writer.Write(QuestTaskID);
            writer.Write((byte)State);
        }
        public override void Load(BinaryReader reader)
        {
            base.Load(reader);
            LocationName = reader.ReadString();
            QuestTaskID = reader.ReadInt32();
            State = (BaseTaskData.States)reader.ReadByte();
        }
    }
}
