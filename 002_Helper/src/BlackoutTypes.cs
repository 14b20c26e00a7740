/// <summary>
/// Two blackout kinds: DEFAULT is 0 and VIRUS is 1.
/// </summary>
public enum BlackoutTypes
{
  DEFAULT,
  VIRUS
}
