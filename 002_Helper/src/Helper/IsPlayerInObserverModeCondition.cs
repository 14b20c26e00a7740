/*
 * True while FPSPlayer reports observer mode.
 */
namespace Helper {
	public class IsPlayerInObserverModeCondition : Condition {
		public IsPlayerInObserverModeCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		protected override bool Evaluate(bool bDryRun) {
			return FPSPlayer.IsObserverMode;
		}
	}
}
