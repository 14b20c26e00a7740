/*
 * Compares the player's total viral infection count from the statistics with the configured value,
 * caching the player on first read.
 */
namespace Helper
{
    public class PlayerViralInfectionsCount : ValueComparisonCondition
    {
        private Player player;
        public PlayerViralInfectionsCount(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override float GetCurrentValue()
        {
            if (player == null)
                player = GameClient.player;
            return player.PlayerStatistics.TotalViralInfectionsCount;
        }
    }
}
