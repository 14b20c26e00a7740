using System.Collections.Generic;

/// <summary>
/// A stove: a covered fire that cooks campfire, fireplace and stove recipes. It burns and is fed
/// like a campfire, and keeps its own list.
/// </summary>
public class Stove : FireKind<Stove>
{
	public static List<Stove> AllStoves
	{
		get { return fires; }
	}

	/// <summary>
	/// A stove stands under its own roof: rain does not reach it.
	/// </summary>
	protected override bool IsInRain
	{
		get { return false; }
	}

	public static bool IsActiveStovePresent
	{
		get { return anyActive(fires); }
	}

	public static void GetStoves(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		collect(fires, minSquareDistance, maxSquareDistance, ConstructionData.ConstructionTypes.STOVE, ref objectsList);
	}

	public static int GetStovesCount(int itemID, bool bActiveOnly)
	{
		return count(fires, itemID, bActiveOnly);
	}

	protected override SpecialObjectType SpecialType
	{
		get { return SpecialObjectType.Stove; }
	}

	protected override void setPlayerNear(PlayerData playerData, bool value)
	{
		playerData.IsNearStove = value;
	}

	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.STOVE;
	}
}
