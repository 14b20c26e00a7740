using System.Collections.Generic;
using System.IO;
using CommonNetwork;
using UnityEngine;

/// <summary>
/// A crafting recipe: what it makes and how many, from which ingredients, where (the construction
/// type it needs), how long it takes, and who may use it.
/// </summary>
public class RecipeData
{
	/// <summary>
	/// Where a recipe is crafted. DEFAULT needs no station; UNDEFINED and NONE mean "no station
	/// nearby" to the callers.
	/// </summary>
	public enum Types
	{
		UNDEFINED = -1,
		DEFAULT = 0,
		NONE = 1,
		CAMPFIRE,
		FIREPLACE,
		STOVE,
		FUMATORY,
		POT_STILL,
		LAB_BENCH,
		ANVIL,
		WORKBENCH,
		METAL_WORKBENCH,
		CONSTRUCTION,
		CONSTRUCTION_BLOCK_UPGRADE,
		PUDDLE,
	}

	/// <summary>
	/// What crafting does with the result: make it, activate or recharge an existing one, research
	/// it, or build a construction block.
	/// </summary>
	public enum InteractionTypes
	{
		DEFAULT,
		ACTIVATION,
		RECHARGE,
		RESEARCH,
		CONSTRUCTION_BLOCK,
	}

	/// <summary>
	/// The shop filter a recipe is listed under.
	/// </summary>
	public enum PropertyTypes
	{
		DEFAULT,
		WEAPON,
		ARMOR,
		FOOD,
		MEDICINE,
	}

	private byte version = 0;

	public int ID;
	public int ResultingItemID;
	public int Amount = 1;
	public Types Type = Types.DEFAULT;
	public InteractionTypes InteractionType = InteractionTypes.DEFAULT;
	public PropertyTypes PropertyType = PropertyTypes.DEFAULT;
	/// <summary>
	/// Craft time in seconds at normal speed.
	/// </summary>
	public float BaseCraftTime = 0f;
	/// <summary>
	/// Percent chance per unit that a cancelled craft gives an ingredient back.
	/// </summary>
	public float IngredientsRecoveryProbability = 0f;
	public bool IsBonusRecipe = false;
	public bool IsAvailableByDefault = true;
	public bool IsHidden = false;
	public bool IsQTESupported = false;
	public PlatformTypes PlatformType = PlatformTypes.ALL;
	public HashSet<GameModes> SupportedGameModes = new HashSet<GameModes>();
	public List<int> LinkedQuestIDs = new List<int>();
	/// <summary>
	/// Ingredient item ID to amount needed for one craft.
	/// </summary>
	public Dictionary<int, int> RequiredIngredientsMap = new Dictionary<int, int>();

	/// <summary>
	/// The player waits for a blocking craft; station crafts run in the background.
	/// </summary>
	public bool IsBlockingCraft
	{
		get { return IsBlockingCraftType(Type); }
	}

	public static bool IsBlockingCraftType(Types type)
	{
		switch (type)
		{
			case Types.CAMPFIRE:
			case Types.FIREPLACE:
			case Types.STOVE:
			case Types.FUMATORY:
			case Types.POT_STILL:
			case Types.LAB_BENCH:
				return false;
			default:
				return true;
		}
	}

	/// <summary>
	/// Recipe types that can be crafted at a construction of this type: a fireplace also cooks
	/// campfire recipes, a stove cooks both, a metal workbench does workbench work.
	/// </summary>
	public static void GetCompatibleRecipeTypes(Types constructionType, ref HashSet<Types> compatibleTypes)
	{
		if (compatibleTypes == null)
			compatibleTypes = new HashSet<Types>();
		compatibleTypes.Clear();
		compatibleTypes.Add(constructionType);
		switch (constructionType)
		{
			case Types.FIREPLACE:
				compatibleTypes.Add(Types.CAMPFIRE);
				break;
			case Types.STOVE:
				compatibleTypes.Add(Types.CAMPFIRE);
				compatibleTypes.Add(Types.FIREPLACE);
				break;
			case Types.METAL_WORKBENCH:
				compatibleTypes.Add(Types.WORKBENCH);
				break;
		}
	}

	/// <summary>
	/// Tint used for a construction's title; white means none.
	/// </summary>
	public static Color GetColor(Types type)
	{
		switch (type)
		{
			case Types.CAMPFIRE:
			case Types.FIREPLACE:
			case Types.STOVE:
				return new Color(1f, 0.6f, 0.2f);
			case Types.FUMATORY:
				return new Color(0.7f, 0.7f, 0.7f);
			case Types.POT_STILL:
			case Types.LAB_BENCH:
				return new Color(0.4f, 0.8f, 1f);
			case Types.ANVIL:
			case Types.WORKBENCH:
			case Types.METAL_WORKBENCH:
				return new Color(0.9f, 0.8f, 0.5f);
			default:
				return Color.white;
		}
	}

	/// <summary>
	/// Craft time scaled by the given multiplier and sped up by the player's craft speed.
	/// </summary>
	public float GetActualCraftTime(float multiplier)
	{
		float speed = 1f;
		if (GameClient.HasPlayer)
			speed = GameClient.player.PlayerData.Boosts.CraftSpeedFactor * GameClient.player.PlayerData.CraftSpeedMultiplier;
		if (speed <= 0.01f)
			speed = 0.01f;
		return BaseCraftTime * multiplier / speed;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		writer.Write(ResultingItemID);
		writer.Write(Amount);
		writer.Write((int)Type);
		writer.Write((byte)InteractionType);
		writer.Write((byte)PropertyType);
		writer.Write(BaseCraftTime);
		writer.Write(IngredientsRecoveryProbability);
		writer.Write(IsBonusRecipe);
		writer.Write(IsAvailableByDefault);
		writer.Write(IsHidden);
		writer.Write(IsQTESupported);
		writer.Write((byte)PlatformType);
		writer.Write(SupportedGameModes.Count);
		foreach (GameModes mode in SupportedGameModes)
			writer.Write((int)mode);
		writer.Write(LinkedQuestIDs.Count);
		for (int i = 0; i < LinkedQuestIDs.Count; i++)
			writer.Write(LinkedQuestIDs[i]);
		writer.Write(RequiredIngredientsMap.Count);
		foreach (KeyValuePair<int, int> pair in RequiredIngredientsMap)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		ResultingItemID = reader.ReadInt32();
		Amount = reader.ReadInt32();
		Type = (Types)reader.ReadInt32();
		InteractionType = (InteractionTypes)reader.ReadByte();
		PropertyType = (PropertyTypes)reader.ReadByte();
		BaseCraftTime = reader.ReadSingle();
		IngredientsRecoveryProbability = reader.ReadSingle();
		IsBonusRecipe = reader.ReadBoolean();
		IsAvailableByDefault = reader.ReadBoolean();
		IsHidden = reader.ReadBoolean();
		IsQTESupported = reader.ReadBoolean();
		PlatformType = (PlatformTypes)reader.ReadByte();
		SupportedGameModes.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
			SupportedGameModes.Add((GameModes)reader.ReadInt32());
		LinkedQuestIDs.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
			LinkedQuestIDs.Add(reader.ReadInt32());
		RequiredIngredientsMap.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			int key = reader.ReadInt32();
			RequiredIngredientsMap[key] = reader.ReadInt32();
		}
	}
}
