/*
 * Compares how many tasks of TaskType the player has completed, optionally only at the location
 * named by LocationName. Evaluate resolves the name to an ID before delegating to the base
 * comparison. The count itself comes from the tasks manager.
 */
using System.IO;

namespace Helper
{
    public class TaskCompletionCondition : ValueComparisonCondition
    {
        public TaskTypes TaskType;
        public string LocationName = string.Empty;
        private int locationID = -1;
        private LocationsManager locationsManager;
        private Player player;
        public TaskCompletionCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override bool Evaluate(bool bDryRun)
        {
            // A failed lookup leaves locationID at -1, which is passed on to the count, and the
            // lookup is retried on the next call.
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
            if (player == null)
                player = GameClient.player;
            return player.tasksManager.GetTasksCount(TaskType, locationID, BaseTaskData.States.COMPLETED);
        }
        protected override void cloneCondition(Condition newCondition)
        {
            base.cloneCondition(newCondition);
            TaskCompletionCondition con = (TaskCompletionCondition)newCondition;
            con.LocationName = LocationName;
            con.TaskType = TaskType;
        }
        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            // The name is written before the type byte, and Load reads them back in the same
            // order.
            writer.Write(LocationName);
            writer.Write((byte)TaskType);
        }
        public override void Load(BinaryReader reader)
        {
            base.Load(reader);
            LocationName = reader.ReadString();
            TaskType = (TaskTypes)reader.ReadByte();
        }
    }
}
