/*
 * A Condition subclass that adds no fields, evaluation or serialization of its own.
 */
namespace Helper
{
    public class UnsupportedCondition : Condition
    {
        public UnsupportedCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
    }
}
