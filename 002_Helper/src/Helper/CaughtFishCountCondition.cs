/*
 * Compares the player's total count of caught fish to Value, fetching the player on the first
 * call.
 */
namespace Helper {
	public class CaughtFishCountCondition : ValueComparisonCondition {
		private Player player;

		public CaughtFishCountCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		protected override float GetCurrentValue() {
			if (player == null) {
				player = GameClient.player;
			}
			return player.PlayerStatistics.TotalCaughtFishCount;
		}
	}
}
