/// <summary>
/// Death causes are numbered from 0. UNKNOWN is 255, which keeps it outside that range.
/// </summary>
public enum DeathReason
{
  UNKNOWN = 255,
  FALL = 0,
  MONSTER = 1,
  ANOMALY = 2,
  STARVATION = 3,
  THIRST = 4,
  EXPLOSION = 5,
  ELEVATOR = 6,
  DROWN = 7,
  SUICIDE = 8,
  RADIATION = 9,
  OUTBURST = 10,
  DEMORALIZATION = 11,
  SLEEP = 12,
  GUNNED_DOWN = 13,
}
