/// <summary>
/// The actions an ad can pay for, each with its own cooldown in the player data.
/// </summary>
public enum AdActionTypes
{
	ARTIFACTS,
	BONUS_MATERIAL,
	RESURRECTION,
	WAREHOUSES,
}
