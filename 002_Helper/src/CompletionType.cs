/// <summary>
/// Kinds of completion, with Undefined at 0, the default value.
/// </summary>
public enum CompletionType
{
  Undefined = 0,
  Craft = 1,
  Building = 2,
  DaySurvived = 3,
  Achievement = 4,
  MonsterKilled = 5,
}
