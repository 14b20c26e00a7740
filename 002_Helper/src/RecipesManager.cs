using System.Collections.Generic;
using System.IO;

/// <summary>
/// All recipes (data file Recipes), by ID and by the construction type they need.
/// </summary>
public class RecipesManager : ISerializable
{
	private byte version = 0;

	public Dictionary<int, RecipeData> RecipesMap = new Dictionary<int, RecipeData>();
	public Dictionary<RecipeData.Types, BetterList<RecipeData>> TypeRecipesMap = new Dictionary<RecipeData.Types, BetterList<RecipeData>>();

	private static RecipesManager _S = null;

	public static RecipesManager S
	{
		get
		{
			if (_S == null)
			{
				_S = new RecipesManager();
				_S.LoadData();
			}
			return _S;
		}
	}

	public static void Reload()
	{
		if (_S == null)
			_S = new RecipesManager();
		_S.LoadData();
	}

	private bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.RecipesData, "Data", this, 0d);
	}

	/// <summary>
	/// Null for an unknown recipe ID.
	/// </summary>
	public RecipeData this[int recipeID]
	{
		get
		{
			RecipeData recipe;
			return RecipesMap.TryGetValue(recipeID, out recipe) ? recipe : null;
		}
	}

	/// <summary>
	/// Adds to the list every recipe that makes the item; allowedTypes, when given, limits the
	/// construction types. The list is not cleared first.
	/// </summary>
	public void FindRecipes(int resultingItemID, HashSet<RecipeData.Types> allowedTypes, ref BetterList<RecipeData> recipesList)
	{
		if (recipesList == null)
			recipesList = new BetterList<RecipeData>();
		foreach (RecipeData recipe in RecipesMap.Values)
		{
			if (recipe.ResultingItemID != resultingItemID)
				continue;
			if (allowedTypes != null && !allowedTypes.Contains(recipe.Type))
				continue;
			recipesList.Add(recipe);
		}
	}

	/// <summary>
	/// The first recipe that makes the item, or null.
	/// </summary>
	public RecipeData FindRecipe(int resultingItemID)
	{
		foreach (RecipeData recipe in RecipesMap.Values)
		{
			if (recipe.ResultingItemID == resultingItemID)
				return recipe;
		}
		return null;
	}

	/// <summary>
	/// Prefers a recipe the player can use now, the fastest of those; otherwise the first one.
	/// </summary>
	public RecipeData SelectOptimalRecipe(ref BetterList<RecipeData> recipesList)
	{
		if (recipesList == null || recipesList.size == 0)
			return null;

		RecipeData best = null;
		if (GameClient.HasPlayer)
		{
			for (int i = 0; i < recipesList.size; i++)
			{
				RecipeData recipe = recipesList.buffer[i];
				if (!GameClient.player.CanPlayerAccessRecipe(recipe))
					continue;
				if (best == null || recipe.BaseCraftTime < best.BaseCraftTime)
					best = recipe;
			}
		}
		return best ?? recipesList.buffer[0];
	}

	/// <summary>
	/// Secret recipes of the current mode: hidden ones that are not bonus recipes.
	/// </summary>
	public int GetHiddenRecipesCount()
	{
		int count = 0;
		CommonNetwork.GameModes mode = GlobalPlayerData.S.CurrentGameMode;
		foreach (RecipeData recipe in RecipesMap.Values)
		{
			if (recipe.IsHidden && !recipe.IsBonusRecipe && recipe.SupportedGameModes.Contains(mode))
				count++;
		}
		return count;
	}

	/// <summary>
	/// Recipes the player can use but has not looked at yet.
	/// </summary>
	public int GetNewRecipesCount()
	{
		if (!GameClient.HasPlayer)
			return 0;
		Player player = GameClient.player;
		int count = 0;
		foreach (RecipeData recipe in RecipesMap.Values)
		{
			if (player.PlayerData.IsRecipeNew(recipe.ID) && player.CanPlayerAccessRecipe(recipe))
				count++;
		}
		return count;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(RecipesMap.Count);
		foreach (RecipeData recipe in RecipesMap.Values)
			recipe.Save(writer);
	}

	public void Load(BinaryReader reader)
	{
		RecipesMap.Clear();
		TypeRecipesMap.Clear();
		byte loadedVersion = reader.ReadByte();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			RecipeData recipe = new RecipeData();
			recipe.Load(reader);
			RecipesMap[recipe.ID] = recipe;
			BetterList<RecipeData> typeList;
			if (!TypeRecipesMap.TryGetValue(recipe.Type, out typeList))
			{
				typeList = new BetterList<RecipeData>();
				TypeRecipesMap.Add(recipe.Type, typeList);
			}
			typeList.Add(recipe);
		}
	}
}
