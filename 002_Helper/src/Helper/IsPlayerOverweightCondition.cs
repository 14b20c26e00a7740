/*
 * Reports whether the player is overweight; it gives false while there is no FPSPlayer instance
 * and tries again on later calls.
 */
namespace Helper {
	public class IsPlayerOverweightCondition : Condition {
		FPSPlayer fpsPlayer;
		public IsPlayerOverweightCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		protected override bool Evaluate(bool bDryRun) {
			if (fpsPlayer == null) {
				fpsPlayer = FPSPlayer.Instance;
			}
			return (fpsPlayer != null) ? fpsPlayer.IsOverweight() : false;
		}
	}
}
