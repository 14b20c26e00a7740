/*
 * True while the FPS player reports being revived. It adds no settings of its own to cloning or
 * saving.
 */
namespace Helper
{
    public class PlayerRevivalCondition : Condition
    {
        private FPSPlayer fpsPlayer;
        public PlayerRevivalCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override bool Evaluate(bool bDryRun)
        {
            if (fpsPlayer == null)
                fpsPlayer = FPSPlayer.Instance;
            return fpsPlayer.IsRevived;
        }
    }
}
