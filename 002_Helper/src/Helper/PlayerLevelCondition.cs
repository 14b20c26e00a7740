/*
 * Passes the player's level from PlayerData to the base value comparison, caching the player
 * reference on first use.
 */
namespace Helper
{
    public class PlayerLevelCondition : ValueComparisonCondition
    {
        private Player player;
        public PlayerLevelCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override float GetCurrentValue()
        {
            if (player == null)
                player = GameClient.player;
            return player.PlayerData.Level;
        }
    }
}
