using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A lab bench: it finishes the lab recipes handed to it. While the player stands in its trigger and sees it, PlayerData.IsNearLabBench is set.
/// </summary>
public class LabBench : CraftingStation<LabBench>
{
	public static List<LabBench> AllLabBenches { get { return Stations; } }

	public static LabBench GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestSqrDistance)
	{
		return FindNearest(position, bCheckPlayerVisibility, out nearestSqrDistance);
	}

	public static void GetLabBenches(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		CollectStations(minSquareDistance, maxSquareDistance, ConstructionData.ConstructionTypes.LAB_BENCH, ref objectsList);
	}

	public static int GetLabBenchesCount(int itemID)
	{
		return CountStations(itemID);
	}

	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.LAB_BENCH;
	}

	protected override SpecialObjectType SpecialType
	{
		get { return SpecialObjectType.LabBench; }
	}

	protected override void SetPlayerNear(PlayerData playerData, bool bNear)
	{
		playerData.IsNearLabBench = bNear;
	}
}
