using System.Collections.Generic;

/// <summary>
/// A fireplace: a bigger fire that also cooks fireplace recipes. It burns and is fed like a
/// campfire, and keeps its own list.
/// </summary>
public class Fireplace : FireKind<Fireplace>
{
	public static List<Fireplace> AllFireplaces
	{
		get { return fires; }
	}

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
		get { return anyActive(fires); }
	}

	public static void GetFireplaces(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		collect(fires, minSquareDistance, maxSquareDistance, ConstructionData.ConstructionTypes.FIREPLACE, ref objectsList);
	}

	public static int GetFireplacesCount(int itemID, bool bActiveOnly)
	{
		return count(fires, itemID, bActiveOnly);
	}

	protected override SpecialObjectType SpecialType
	{
		get { return SpecialObjectType.Fireplace; }
	}

	protected override void setPlayerNear(PlayerData playerData, bool value)
	{
		playerData.IsNearFireplace = value;
	}

	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.FIREPLACE;
	}
}
