using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pot still: it brews the pot still recipes handed to it. While the player stands in its trigger and sees it, PlayerData.IsNearPotStill is set.
/// </summary>
public class PotStill : CraftingStation<PotStill>
{
	public static List<PotStill> AllPotStills { get { return Stations; } }

	public static PotStill GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestSqrDistance)
	{
		return FindNearest(position, bCheckPlayerVisibility, out nearestSqrDistance);
	}

	public static void GetPotStills(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		CollectStations(minSquareDistance, maxSquareDistance, ConstructionData.ConstructionTypes.POT_STILL, ref objectsList);
	}

	public static int GetPotStillsCount(int itemID)
	{
		return CountStations(itemID);
	}

	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.POT_STILL;
	}

	protected override SpecialObjectType SpecialType
	{
		get { return SpecialObjectType.PotStill; }
	}

	protected override void SetPlayerNear(PlayerData playerData, bool bNear)
	{
		playerData.IsNearPotStill = bNear;
	}
}
