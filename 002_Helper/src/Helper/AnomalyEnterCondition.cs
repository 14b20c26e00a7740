/*
 * Condition that holds when the player is inside at least one anomaly of AnomalyType, counting
 * moving or still anomalies as set by IsMovingAnomaly. Save and Load append the type as a byte,
 * then the flag, after the base fields.
 */
using System.IO;

namespace Helper {
	public class AnomalyEnterCondition : Condition {
		public AnomalyTypes AnomalyType;
		public bool IsMovingAnomaly;

		public AnomalyEnterCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		protected override bool Evaluate(bool bDryRun) {
			return CripplingAnomaly.GetEnteredAnomaliesCount(AnomalyType, IsMovingAnomaly) > 0;
		}

		/// <summary>
		/// The runtime type of newCondition comes from the factory for Type, so the cast matches
		/// this class.
		/// </summary>
		protected override void cloneCondition(Condition newCondition) {
			base.cloneCondition(newCondition);

			AnomalyEnterCondition castCondition = (AnomalyEnterCondition)newCondition;
			castCondition.AnomalyType = AnomalyType;
			castCondition.IsMovingAnomaly = IsMovingAnomaly;
		}

		#region Serialization

		public override void Save(BinaryWriter writer) {
			base.Save(writer);
			writer.Write((byte)AnomalyType);
			writer.Write(IsMovingAnomaly);
		}

		public override void Load(BinaryReader reader) {
			base.Load(reader);
			AnomalyType = (AnomalyTypes)reader.ReadByte();
			IsMovingAnomaly = reader.ReadBoolean();
		}
		#endregion
	}
}
