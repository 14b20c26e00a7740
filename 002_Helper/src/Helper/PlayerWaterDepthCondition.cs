/*
 * Compares the FPS player's current water depth with the configured value, caching the player
 * instance on first read.
 */
namespace Helper
{
    public class PlayerWaterDepthCondition : ValueComparisonCondition
    {
        private FPSPlayer fpsPlayer;
        public PlayerWaterDepthCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override float GetCurrentValue()
        {
            if (fpsPlayer == null)
                fpsPlayer = FPSPlayer.Instance;
            return fpsPlayer.WaterDepth;
        }
    }
}
