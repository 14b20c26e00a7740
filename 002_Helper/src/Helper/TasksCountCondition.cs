/*
 * Compares how many tasks of TaskType the player has, optionally only at the location named by
 * LocationName. Unlike the completion count, no task state is passed to the tasks manager. A name
 * that cannot be resolved fails the condition outright.
 */
using System.IO;

namespace Helper
{
    public class TasksCountCondition : ValueComparisonCondition
    {
        public TaskTypes TaskType;
        public string LocationName = string.Empty;
        private int locationID = -1;
        private LocationsManager locationsManager;
        private Player player;
        public TasksCountCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override bool Evaluate(bool bDryRun)
        {
            // An empty name skips the lookup and leaves locationID at -1 for the count. A resolved
            // ID is cached for later calls.
            if ((locationID == -1) && (LocationName.Length > 0))
            {
                if (locationsManager == null)
                    locationsManager = LocationsManager.S;
                LocationData locationData = locationsManager.FindLocationData(LocationName);
                if (locationData != null)
                    locationID = locationData.ID;
                else
                    return false;
            }
            return base.Evaluate(bDryRun);
        }
        protected override float GetCurrentValue()
        {
            if (player == null)
                player = GameClient.player;
            // Uses the locationID that Evaluate resolved before delegating to the base comparison.
            return player.tasksManager.GetTasksCount(TaskType, locationID);
        }
        protected override void cloneCondition(Condition newCondition)
        {
            base.cloneCondition(newCondition);
            TasksCountCondition con = (TasksCountCondition)newCondition;
            con.LocationName = LocationName;
            con.TaskType = TaskType;
        }
        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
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
