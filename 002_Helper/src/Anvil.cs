using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An anvil: smithing recipes need the player standing at one. While the player stands in its trigger and sees it, PlayerData.IsNearAnvil is set.
/// </summary>
public class Anvil : CraftingStation<Anvil>
{
	public static List<Anvil> AllAnvils { get { return Stations; } }

	/// <summary>
	/// Only anvils the player can see count.
	/// </summary>
	public static Anvil GetNearest(Vector3 position, out float nearestSqrDistance)
	{
		return FindNearest(position, true, out nearestSqrDistance);
	}

	public static void GetAnvils(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		CollectStations(minSquareDistance, maxSquareDistance, ConstructionData.ConstructionTypes.ANVIL, ref objectsList);
	}

	public static int GetAnvilsCount(int itemID)
	{
		return CountStations(itemID);
	}

	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.ANVIL;
	}

	protected override SpecialObjectType SpecialType
	{
		get { return SpecialObjectType.Anvil; }
	}

	protected override void SetPlayerNear(PlayerData playerData, bool bNear)
	{
		playerData.IsNearAnvil = bNear;
	}
}
