/*
 * Compares the squared distance to the nearest evacuation zone with Value squared, and fails when
 * there is no zone to measure.
 */
namespace Helper {
	public class EvacuationZoneDistanceCondition : ValueComparisonCondition {
		private float? sqrValue = null;
		public EvacuationZoneDistanceCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }
		
		protected override bool Evaluate(bool bDryRun) {
			float currSqrDistance = 0f;
			if (!PlayerEvacuationZone.GetSquareDistanceToNearestZone(out currSqrDistance)) {
				return false;
			}
			// Value squared is computed once, on the first evaluation that finds a zone, so
			// changing Value later has no effect; for example, Value 5 caches 25.
			if (!sqrValue.HasValue) {
				sqrValue = Value * Value;
			}
			return HelperData.Compare(currSqrDistance, sqrValue.Value, ComparisonType);
		}

		protected override float GetCurrentValue() {
			return 0f;
		}
	}
}
