/*
 * Condition that compares the squared distance to the nearest visible random anomaly against Value
 * squared.
 */
using UnityEngine;

namespace Helper {
	public class AnyRandomAnomalyVisbilityCondition : ValueComparisonCondition {
		private float nearestAnomalySqrDistance = float.MaxValue;
		public AnyRandomAnomalyVisbilityCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		protected override bool Evaluate(bool bDryRun) {
			nearestAnomalySqrDistance = Anomalies.RandomAnomaly.GetNearestVisibleAnomalySqrDistance(FPSPlayer.Instance.CachedTransform.position);
			// float.MaxValue means no visible anomaly was found.
			if (nearestAnomalySqrDistance == float.MaxValue) {
				return false;
			}
			return HelperData.Compare(nearestAnomalySqrDistance, Value * Value, ComparisonType);
		}

		/// <summary>
		/// Evaluate does its own comparison and never calls this, so the 0 has no effect.
		/// </summary>
		protected override float GetCurrentValue() {
			return 0f;
		}

		protected override void cloneCondition(Condition newCondition) {
			base.cloneCondition(newCondition);
			// No fields beyond those of the base class are copied.
			AnyRandomAnomalyVisbilityCondition castCondition = (AnyRandomAnomalyVisbilityCondition)newCondition;
		}
	}
}
