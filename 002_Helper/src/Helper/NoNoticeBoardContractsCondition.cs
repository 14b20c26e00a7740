/*
 * Succeeds once when the static QuestGiver no-notice-board flag is set, then clears the flag so it
 * will not fire again. Dry runs leave the flag untouched.
 */
namespace Helper
{
    public class NoNoticeBoardContractsCondition : Condition
    {
        public NoNoticeBoardContractsCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override bool Evaluate(bool bDryRun)
        {
            if (!QuestGiver.NoNoticeBoardQuests)
                return false;
            if (!bDryRun)
                QuestGiver.NoNoticeBoardQuests = false;
            return true;
        }
    }
}
