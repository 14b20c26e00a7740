/*
 * Passes the player's morale from PlayerData to the base value comparison, caching the player
 * reference on first use.
 */
namespace Helper
{
    public class PlayerMoraleCondition : ValueComparisonCondition
    {
        private Player player;
        public PlayerMoraleCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override float GetCurrentValue()
        {
            if (player == null)
                player = GameClient.player;
            return player.PlayerData.Morale;
        }
    }
}
