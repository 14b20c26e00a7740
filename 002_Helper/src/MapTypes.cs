/// <summary>
/// Four map kinds, numbered 0 to 3 in declaration order.
/// </summary>
public enum MapTypes
{
  PRIMARY,
  SECONDARY,
  ANY,
  STALKER_ATMOSPHERE,
}
