/*
 * Passes the player's satiation from PlayerData to the base value comparison, caching the player
 * reference on first use.
 */
namespace Helper
{
    public class PlayerSatiationCondition : ValueComparisonCondition
    {
        private Player player;
        public PlayerSatiationCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override float GetCurrentValue()
        {
            if (player == null)
                player = GameClient.player;
            return player.PlayerData.Satiation;
        }
    }
}
