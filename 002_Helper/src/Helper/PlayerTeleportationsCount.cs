/*
 * Compares the player's total teleportation count from the statistics with the configured value,
 * caching the player on first read.
 */
namespace Helper
{
    public class PlayerTeleportationsCount : ValueComparisonCondition
    {
        private Player player;
        public PlayerTeleportationsCount(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override float GetCurrentValue()
        {
            if (player == null)
                player = GameClient.player;
            return player.PlayerStatistics.TotalTeleportationsCount;
        }
    }
}
