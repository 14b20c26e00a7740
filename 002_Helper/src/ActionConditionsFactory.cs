/// <summary>
/// Builds the condition object for a stored condition type; the type alone decides what it checks.
/// </summary>
public static class ActionConditionsFactory
{
	public static ActionCondition CreateCondition(ActionCondition.Types type)
	{
		return new ActionCondition(type);
	}
}
