/// <summary>
/// Four dialog moments around a start and a finish, numbered 0 to 3.
/// </summary>
public enum DialogTypes
{
  BEFORE_START,
  AFTER_START,
  BEFORE_FINISH,
  AFTER_FINISH,
}
