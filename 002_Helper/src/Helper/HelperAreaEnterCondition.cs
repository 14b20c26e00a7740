/*
 * Condition that holds once the player has entered the helper area HelperAreaID. When QuestTaskID
 * is 0 or more, it also needs a quest task with that ID which is taken and was taken in the
 * location the player has loaded. Save and Load append both IDs as 32-bit integers after the base
 * fields.
 */
using System.IO;

namespace Helper {
	public class HelperAreaEnterCondition : Condition {
		private const string unknownID = "-UNKNOWN-";
		public int HelperAreaID = -1;
		public int QuestTaskID = -1;

		private Player player;
		public HelperAreaEnterCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		protected override bool Evaluate(bool bDryRun) {
			bool enteredHelperArea = HelperAreaTrigger.HasPlayerEnteredArea(HelperAreaID);
			if (!enteredHelperArea) {
				return false;
			}
			// The player is needed only for the quest task check, so it is fetched after the area
			// test passes.
			if (player == null) {
				player = GameClient.player;
			}
			if (QuestTaskID >= 0) {
				foreach (QuestTaskData taskData in player.tasksManager.QuestTasks) {
					// A task with the right ID that was taken in a different location does not
					// count.
					if (taskData.IsTaken && taskData.TakenLocationID == player.LoadedLocationID && taskData.ID == QuestTaskID) {
						return true;
					}
				}
				return false;
			} else {
				return true;
			}
		}
		protected override void cloneCondition(Condition newCondition) {
			base.cloneCondition(newCondition);
			HelperAreaEnterCondition cast = (HelperAreaEnterCondition)newCondition;
			cast.HelperAreaID = HelperAreaID;
			cast.QuestTaskID = QuestTaskID;
		}

		#region Serialization

		public override void Save(BinaryWriter writer) {
			base.Save(writer);
			writer.Write(HelperAreaID);
			writer.Write(QuestTaskID);
		}

		public override void Load(BinaryReader reader) {
			base.Load(reader);
			HelperAreaID = reader.ReadInt32();
			QuestTaskID = reader.ReadInt32();
		}
		#endregion
	}
}
