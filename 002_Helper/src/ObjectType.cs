/// <summary>
/// Nine object kinds, numbered 0 to 8 in declaration order.
/// </summary>
public enum ObjectType
{
  MONSTER,
  ITEM,
  DROPLIST,
  ARTIFACT,
  ANOMALY,
  MOBGROUP,
  PREFAB,
  SPAWNZONE,
  PREFABGROUP,
}
