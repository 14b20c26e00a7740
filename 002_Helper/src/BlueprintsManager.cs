using System.Collections.Generic;
using System.IO;
using CommonNetwork;

/// <summary>
/// The blueprints (data file Blueprints) by ID.
/// </summary>
public class BlueprintsManager : ISerializable
{
	private byte version = 0;

	public Dictionary<int, BlueprintData> BlueprintsMap = new Dictionary<int, BlueprintData>();

	private static BlueprintsManager _S = null;

	public static BlueprintsManager S
	{
		get
		{
			if (_S == null)
			{
				_S = new BlueprintsManager();
				_S.LoadData();
			}
			return _S;
		}
	}

	public static void Reload()
	{
		if (_S == null)
			_S = new BlueprintsManager();
		_S.LoadData();
	}

	private bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.BlueprintsData, "Data", this, 0d);
	}

	public BlueprintData this[int blueprintID]
	{
		get
		{
			BlueprintData blueprint;
			return BlueprintsMap.TryGetValue(blueprintID, out blueprint) ? blueprint : null;
		}
	}

	public int GetBlueprintsCount(GameModes mode)
	{
		int count = 0;
		foreach (BlueprintData blueprint in BlueprintsMap.Values)
		{
			if (blueprint.SupportedGameModes.Contains(mode))
				count++;
		}
		return count;
	}

	/// <summary>
	/// Whether a blueprint of the mode teaches this recipe.
	/// </summary>
	public bool IsBlueprintRecipe(GameModes mode, int recipeID)
	{
		foreach (BlueprintData blueprint in BlueprintsMap.Values)
		{
			if (blueprint.EntityType == BlueprintData.EntityTypes.RECIPE && blueprint.EntityID == recipeID && blueprint.SupportedGameModes.Contains(mode))
				return true;
		}
		return false;
	}

	/// <summary>
	/// After the player receives some of a component: the blueprint of the current mode, not yet
	/// assembled, that needs this component and can now be assembled (the one needing the most of
	/// it); null when there is none.
	/// </summary>
	public BlueprintData FindOptimalBlueprintByComponent(int itemID, int amount)
	{
		if (!GameClient.HasPlayer || amount <= 0)
			return null;
		GameModes mode = GlobalPlayerData.S.CurrentGameMode;
		PlayerData playerData = GameClient.player.PlayerData;
		BlueprintData best = null;
		int bestRequired = 0;
		foreach (BlueprintData blueprint in BlueprintsMap.Values)
		{
			int required;
			if (!blueprint.RequiredComponentsMap.TryGetValue(itemID, out required))
				continue;
			if (!blueprint.SupportedGameModes.Contains(mode) || playerData.IsBlueprintAssembled(blueprint.ID) || !blueprint.CanBeAssembled())
				continue;
			if (best == null || required > bestRequired)
			{
				best = blueprint;
				bestRequired = required;
			}
		}
		return best;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(BlueprintsMap.Count);
		foreach (BlueprintData blueprint in BlueprintsMap.Values)
			blueprint.Save(writer);
	}

	public void Load(BinaryReader reader)
	{
		BlueprintsMap.Clear();
		byte loadedVersion = reader.ReadByte();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			BlueprintData blueprint = new BlueprintData();
			blueprint.Load(reader);
			BlueprintsMap[blueprint.ID] = blueprint;
		}
	}
}
