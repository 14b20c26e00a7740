/*
 * Passes the radiation debuff's current state to the base comparison on every evaluation, with no
 * check for whether the state has changed.
 */
namespace Helper
{
    public class PlayerCurrentVirusGradeCondition : ValueComparisonCondition
    {
        private int oldVirusGrade = -1;
        public PlayerCurrentVirusGradeCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override float GetCurrentValue()
        {
            int virusGrade = Debuffs.RadiationDamage.curRadationState;
            return virusGrade;
        }
    }
}
