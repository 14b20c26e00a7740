/*
 * Compares the player's game day to Value, fetching the player on the first call.
 */
namespace Helper {
	public class GameDayCondition : ValueComparisonCondition {
		private Player player;

		public GameDayCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		protected override float GetCurrentValue() {
			if (player == null) {
				player = GameClient.player;
			}
			return player.PlayerData.Day;
		}
	}
}
