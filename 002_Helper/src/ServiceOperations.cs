/// <summary>
/// Eight service operations on items and artifacts, numbered 0 to 7.
/// </summary>
public enum ServiceOperations
{
  ACTIVATE_ARTIFACT,
  BUY_ITEM,
  REPAIR_ITEM,
  SELL_ITEM,
  SPEEDUP_ARTIFACT_ACTIVATION,
  TRANSMUTE_ARTIFACT,
  UPGRADE_ARMOR,
  UPGRADE_WEAPON,
}
