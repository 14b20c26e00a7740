/*
 * Fires only when the radiation state changes between evaluations. When it does, the new state
 * goes through the base comparison.
 */
namespace Helper
{
    public class PlayerVirusGradeCondition : ValueComparisonCondition
    {
        private int oldVirusGrade = -1;
        public PlayerVirusGradeCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override bool Evaluate(bool bDryRun)
        {
            int virusGrade = Debuffs.RadiationDamage.curRadationState;
            // The first call only records the grade. Grades 0, 0, 2 give false, false, then a
            // comparison with 2. Dry runs also update the stored grade.
            if ((virusGrade == oldVirusGrade) || (oldVirusGrade == -1))
            {
                oldVirusGrade = virusGrade;
                return false;
            }
            oldVirusGrade = virusGrade;
            return base.Evaluate(bDryRun);
        }
        protected override float GetCurrentValue()
        {
            int virusGrade = Debuffs.RadiationDamage.curRadationState;
            return virusGrade;
        }
    }
}
