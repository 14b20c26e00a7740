using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A fireplace: a bigger fire that also cooks fireplace recipes. It burns and is fed like a
/// campfire, and keeps its own list.
/// </summary>
public class Fireplace : Campfire
{
	public static List<Fireplace> AllFireplaces = new List<Fireplace>();

	private static bool bFireplacesInRain = false;

	public static new void ProcessRaining(bool bRaining)
	{
		bFireplacesInRain = bRaining;
	}

	protected override bool IsInRain
	{
		get { return bFireplacesInRain; }
	}

	public static bool IsActiveFireplacePresent
	{
		get
		{
			for (int i = 0; i < AllFireplaces.Count; i++)
			{
				if (AllFireplaces[i].IsActive)
					return true;
			}
			return false;
		}
	}

	public static new Fireplace GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestSqrDistance)
	{
		return findNearest(AllFireplaces, position, bCheckPlayerVisibility, out nearestSqrDistance);
	}

	public static void GetFireplaces(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		collect(AllFireplaces, minSquareDistance, maxSquareDistance, ConstructionData.ConstructionTypes.FIREPLACE, ref objectsList);
	}

	public static int GetFireplacesCount(int itemID, bool bActiveOnly)
	{
		return count(AllFireplaces, itemID, bActiveOnly);
	}

	protected override SpecialObjectType SpecialType
	{
		get { return SpecialObjectType.Fireplace; }
	}

	protected override void register()
	{
		AllFireplaces.Add(this);
	}

	protected override void unregister()
	{
		AllFireplaces.Remove(this);
	}

	protected override void setPlayerNear(PlayerData playerData, bool value)
	{
		playerData.IsNearFireplace = value;
	}

	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.FIREPLACE;
	}

	public static new void Save(BinaryWriter writer, GameObject go)
	{
		saveFire(writer, go.GetComponent<Fireplace>());
	}

	public static new GameObject Load(BinaryReader reader)
	{
		return loadFire<Fireplace>(reader);
	}
}
