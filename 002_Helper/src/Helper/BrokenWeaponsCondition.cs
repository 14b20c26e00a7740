/*
 * Broken weapon condition: ID -1 asks whether any weapon has broken, and any other ID compares
 * that item's broken count to Value.
 */
namespace Helper {
	public class BrokenWeaponsCondition : ValueComparisonConditionWithID {
		private Player player;

		public BrokenWeaponsCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		protected override IdentifiersBase GetIdentifiers() {
			return ItemIdentifiers.S;
		}

		protected override bool Evaluate(bool bDryRun) {
			// Caches the player here; GetCurrentValue uses this field without checking it.
			if (player == null) {
				player = GameClient.player;
			}
			if (ID == -1) {
				return player.PlayerStatistics.WasAnyWeaponBroken();
			}
			return base.Evaluate(bDryRun);
		}

		protected override float GetCurrentValue() {
			return player.PlayerStatistics.GetBrokenWeaponsCount(ID);
		}
	}
}
