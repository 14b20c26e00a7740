using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A smokehouse: it cures the fumatory recipes handed to it. While the player stands in its trigger and sees it, PlayerData.IsNearFumatory is set.
/// </summary>
public class Fumatory : CraftingStation<Fumatory>
{
	public static List<Fumatory> AllFumatories { get { return Stations; } }

	/// <summary>
	/// A built fumatory always works, so any one of them counts.
	/// </summary>
	public static bool IsActiveFumatoryPresent
	{
		get { return Stations.Count > 0; }
	}

	public static Fumatory GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestSqrDistance)
	{
		return FindNearest(position, bCheckPlayerVisibility, out nearestSqrDistance);
	}

	public static void GetFumatories(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		CollectStations(minSquareDistance, maxSquareDistance, ConstructionData.ConstructionTypes.FUMATORY, ref objectsList);
	}

	/// <summary>
	/// Built ones made from this item; every built one works, so bActiveOnly changes nothing.
	/// </summary>
	public static int GetFumatoriesCount(int itemID, bool bActiveOnly)
	{
		return CountStations(itemID);
	}

	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.FUMATORY;
	}

	protected override SpecialObjectType SpecialType
	{
		get { return SpecialObjectType.Fumatory; }
	}

	protected override void SetPlayerNear(PlayerData playerData, bool bNear)
	{
		playerData.IsNearFumatory = bNear;
	}
}
