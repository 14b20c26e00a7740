/// <summary>
/// Pickup kinds start at 1, so the default value 0 names neither kind.
/// </summary>
public enum ItemPickupType
{
  Default = 1,
  LootPickup = 2,
}
