/*
 * Condition that compares the squared distance from the player to the nearest visible anomaly of
 * the chosen type against Value squared. Evaluate fetches the matching anomalies into
 * anomaliesList, then GetCurrentValue scans that list, so GetCurrentValue depends on Evaluate
 * having run first.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace Helper {
	public class AnomalyVisibilityCondition : ValueComparisonCondition {
		public AnomalyTypes AnomalyType = AnomalyTypes.ACID;
		public bool IsMovingAnomaly;

		private List<CripplingAnomaly> anomaliesList;
		public AnomalyVisibilityCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		protected override bool Evaluate(bool bDryRun) {
			anomaliesList = CripplingAnomaly.GetAnomaliesByType(AnomalyType, IsMovingAnomaly);
			// With no matching anomalies there is nothing to measure, so the condition fails.
			if (anomaliesList == null || anomaliesList.Count == 0) {
				return false;
			}
			float distanceToAnomaly = GetCurrentValue();
			// float.MaxValue means no anomaly in the list was visible.
			if (distanceToAnomaly == float.MaxValue) {
				return false;
			}
			// Squares Value so it can be compared with the squared distance, for example Value 10
			// gives 100, and an anomaly 8 units away gives 64.
			return HelperData.Compare(distanceToAnomaly, Value * Value, ComparisonType);
		}

		protected override float GetCurrentValue() {
			float minDistanceSqr = float.MaxValue;
			float distanceSqr = 0f;
			CripplingAnomaly anomaly;
			for (int index = 0; index < anomaliesList.Count; index++) {
				anomaly = anomaliesList[index];
				// Null entries and anomalies the player cannot see are skipped, so they never
				// count as nearest.
				if (anomaly == null || !anomaly.IsVisibleByPlayer) {
					continue;
				}
				distanceSqr = (FPSPlayer.Instance.CachedTransform.position - anomaly.CachedTransform.position).sqrMagnitude;
				if (distanceSqr < minDistanceSqr) {
					minDistanceSqr = distanceSqr;
				}
			}
			return minDistanceSqr;
		}

		protected override void cloneCondition(Condition newCondition) {
			base.cloneCondition(newCondition);
			AnomalyVisibilityCondition castCondition = (AnomalyVisibilityCondition)newCondition;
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
