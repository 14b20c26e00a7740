using System.IO;
using UnityEngine;

/// <summary>
/// The contents of a construction site: the ingredients brought to it so far (it is an items
/// storage), the recipe it builds, and the building progress once construction has started.
/// </summary>
public class ConstructionPlaceholder : ItemsStorage
{
	private byte placeholderVersion = 0;

	public int RecipeID = -1;
	/// <summary>
	/// The item being built; -1 until construction starts.
	/// </summary>
	public int ItemID = -1;
	public float CraftStartTime = 0f;
	public bool IsCraftPaused = false;

	public RecipeData Recipe
	{
		get { return RecipesManager.S[RecipeID]; }
	}

	public bool IsConstructionInProgress()
	{
		return ItemID >= 0;
	}

	/// <summary>
	/// Seconds of building left; 0 when construction has not started.
	/// </summary>
	public float TTL
	{
		get
		{
			RecipeData recipe = Recipe;
			if (!IsConstructionInProgress() || recipe == null)
				return 0f;
			return Mathf.Max(0f, CraftStartTime + recipe.GetActualCraftTime(1.0f) - Time.time);
		}
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(placeholderVersion);
		writer.Write(RecipeID);
		writer.Write(ItemID);
		writer.Write(Time.time - CraftStartTime);
		writer.Write(IsCraftPaused);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte loadedVersion = reader.ReadByte();
		RecipeID = reader.ReadInt32();
		ItemID = reader.ReadInt32();
		CraftStartTime = Time.time - reader.ReadSingle();
		IsCraftPaused = reader.ReadBoolean();
	}
}
