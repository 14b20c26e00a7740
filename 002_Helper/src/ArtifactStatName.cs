/// <summary>
/// Names artifact stats with values 0 to 13. UNDEFINED is -1, which keeps it outside that range.
/// </summary>
public enum ArtifactStatName
{
  UNDEFINED = -1, // 0xFFFFFFFF
  ARMOR = 0,
  RADIATION = 1,
  RESISTCHEMICAL = 2,
  RESISTELECTRICITY = 3,
  RESISTPSY = 4,
  RESISTRADIATION = 5,
  RESISTTERMAL = 6,
  SPEED = 7,
  STAMINA = 8,
  STRENGTH = 9,
  VITALITY = 10, // 0x0000000A
  MELEEDAMAGE = 11, // 0x0000000B
  WEAPONDURABILITY = 12, // 0x0000000C
  ARMORDURABILITY = 13, // 0x0000000D
}
