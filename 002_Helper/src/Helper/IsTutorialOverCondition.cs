/*
 * True when the game is not in story mode; in story mode, true only once the player's tutorial is
 * marked over.
 */
namespace Helper {
	public class IsTutorialOverCondition : Condition {
		private GlobalPlayerData globalPlayerData;
		private Player player;

		public IsTutorialOverCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		protected override bool Evaluate(bool bDryRun) {
			if (globalPlayerData == null) {
				globalPlayerData = GlobalPlayerData.S;
			}
			if (player == null) {
				player = GameClient.player;
			}
			// Outside story mode the player flag is not read.
			return (!globalPlayerData.IsStoryMode()) || player.PlayerData.IsTutorialOver;
		}
	}
}
