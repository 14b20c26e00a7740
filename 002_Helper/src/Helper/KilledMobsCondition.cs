/*
 * Kill count condition: ID -1 asks whether any mob has been killed, and any other ID compares that
 * mob's kill count to Value. Mob identifiers come from MobIdentifiers.S, cached on first use.
 */
namespace Helper {
	public class KilledMobsCondition : ValueComparisonConditionWithID {
		private MobIdentifiers mobIdentifiers;
		private Player player;

		public KilledMobsCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		protected override IdentifiersBase GetIdentifiers() {
			if (mobIdentifiers == null) {
				mobIdentifiers = MobIdentifiers.S;
			}
			return mobIdentifiers;
		}

		protected override bool Evaluate(bool bDryRun) {
			// Caches the player here; GetCurrentValue uses this field without checking it.
			if (player == null) {
				player = GameClient.player;
			}
			if (ID == -1) {
				return player.PlayerStatistics.WasAnyMobKilled();
			}
			return base.Evaluate(bDryRun);
		}

		protected override float GetCurrentValue() {
			return player.PlayerStatistics.GetMobKillsCount(ID);
		}
	}
}
