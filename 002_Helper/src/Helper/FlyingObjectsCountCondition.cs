/*
 * Compares the number of saucers reported by FlyingSaucer.AllSaucersAmount with Value.
 */
namespace Helper {
	public class FlyingObjectsCountCondition : ValueComparisonCondition {
		public FlyingObjectsCountCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		protected override float GetCurrentValue() {
			return FlyingSaucer.AllSaucersAmount;
		}
	}
}
