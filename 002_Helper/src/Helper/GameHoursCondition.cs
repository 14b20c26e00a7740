/*
 * Compares the current hour from DayController to Value.
 */
namespace Helper {
	public class GameHoursCondition : ValueComparisonCondition {
		private DayController dayController;

		public GameHoursCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		protected override bool Evaluate(bool bDryRun) {
			if (dayController == null) {
				dayController = DayController.S;
			}
			// Fails while DayController.S is null and tries again on the next call, so
			// GetCurrentValue only runs with a controller.
			if (dayController == null) {
				return false;
			}
			return base.Evaluate(bDryRun);
		}

		protected override float GetCurrentValue() {
			return dayController.CurrentHour;
		}
	}
}
