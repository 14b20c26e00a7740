/*
 * Compares the player's hit points, and reports percent mode as supported. The current value comes
 * from the FPS player, while the maximum comes from PlayerData.MaxHealth. Both references are
 * cached on first use.
 */
namespace Helper
{
    public class PlayerHealthCondition : ValueComparisonCondition
    {
        private FPSPlayer fpsPlayer;
        private Player player;
        public PlayerHealthCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override bool IsPercentsModeSupported()
        {
            return true;
        }
        protected override float GetCurrentValue()
        {
            if (fpsPlayer == null)
                fpsPlayer = FPSPlayer.Instance;
            return fpsPlayer.hitPoints;
        }
        protected override float GetMaxValue()
        {
            if (player == null)
                player = GameClient.player;
            return player.PlayerData.MaxHealth;
        }
    }
}
