/// <summary>
/// Spawn attachment choices, and whether a spawn zone spawns once or periodically.
/// </summary>
public enum SpawnAttachementType
{
  Far,
  Close,
  Rand,
}

public enum SpawnZoneType
{
  Once,
  Periodic,
}
