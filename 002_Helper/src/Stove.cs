using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A stove: a covered fire that cooks campfire, fireplace and stove recipes. It burns and is fed
/// like a campfire, and keeps its own list.
/// </summary>
public class Stove : Campfire
{
	public static List<Stove> AllStoves = new List<Stove>();

	/// <summary>
	/// A stove stands under its own roof: rain does not reach it.
	/// </summary>
	protected override bool IsInRain
	{
		get { return false; }
	}

	public static bool IsActiveStovePresent
	{
		get
		{
			for (int i = 0; i < AllStoves.Count; i++)
			{
				if (AllStoves[i].IsActive)
					return true;
			}
			return false;
		}
	}

	public static new Stove GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestSqrDistance)
	{
		return findNearest(AllStoves, position, bCheckPlayerVisibility, out nearestSqrDistance);
	}

	public static void GetStoves(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		collect(AllStoves, minSquareDistance, maxSquareDistance, ConstructionData.ConstructionTypes.STOVE, ref objectsList);
	}

	public static int GetStovesCount(int itemID, bool bActiveOnly)
	{
		return count(AllStoves, itemID, bActiveOnly);
	}

	protected override SpecialObjectType SpecialType
	{
		get { return SpecialObjectType.Stove; }
	}

	protected override void register()
	{
		AllStoves.Add(this);
	}

	protected override void unregister()
	{
		AllStoves.Remove(this);
	}

	protected override void setPlayerNear(PlayerData playerData, bool value)
	{
		playerData.IsNearStove = value;
	}

	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.STOVE;
	}

	public static new void Save(BinaryWriter writer, GameObject go)
	{
		saveFire(writer, go.GetComponent<Stove>());
	}

	public static new GameObject Load(BinaryReader reader)
	{
		return loadFire<Stove>(reader);
	}
}
