/*
 * Compares how many tutorial quests the player has completed to Value, fetching the player on the
 * first call.
 */
namespace Helper {
	public class CompletedTutorialQuestsCountCondition : ValueComparisonCondition {
		private Player player;

		public CompletedTutorialQuestsCountCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		protected override float GetCurrentValue() {
			if (player == null) {
				player = GameClient.player;
			}
			return player.PlayerData.CompletedTutorialQuestsCount;
		}
	}
}
