/// <summary>
/// Fourteen radar marker kinds, numbered 0 to 13 in declaration order.
/// </summary>
public enum RadarPoint
{
  Player,
  Enemy,
  Tasks,
  EvacZone,
  Anomaly,
  Pickup,
  Death,
  PlayerSpawnPoint,
  CommodityConstructions,
  CommonConstructions,
  IndustrialConstructions,
  HuntingConstructions,
  Placeholders,
  Resources,
}
