/*
 * Describes a map's settings and unlock rules and stores them in the map data stream. IsLocked
 * reads GlobalPlayerData.S and checks purchase, game-mode access and price, then survival days,
 * adventure points, adventures and story quests. It returns at the first check that decides. Save
 * and Load walk the fields in one fixed order with fixed widths: Mode as an int, MapType and
 * CostCurrency as bytes. A field added to one must be added at the same place in the other.
 */
using System.Collections.Generic;
using System.IO;
using CommonNetwork;

/// <summary>
/// One playable map: its mode and scene, the start of its day, the items the player starts with,
/// and what it takes to unlock it (days survived in other modes, adventure points, completed
/// adventures and story quests, or a price).
/// </summary>
public class MapDescription
{
	private byte version = 0;

	public int ID;
	public GameModes Mode = GameModes.STORY;
	public MapTypes MapType = MapTypes.PRIMARY;
	public string SceneName = string.Empty;
	public string SpawnerDataFile = string.Empty;
	public int DayTime = 10;
	public int Difficulty = 0;

	public int Cost = 0;
	public CurrencyType CostCurrency = CurrencyType.CRYSTALS;
	public int AdventurePointsReward = 0;

	public int MinStory1ModeSurvivedDays = 0;
	public int MinStory2ModeSurvivedDays = 0;
	public int MinSurvival1ModeSurvivedDays = 0;
	public int MinSurvival2ModeSurvivedDays = 0;
	public int RequiredAdventurePoints = 0;
	public List<int> RequiredAdventuresList = new List<int>();
	public List<int> RequiredStoryModeQuestsList = new List<int>();

	public float MoraleDecreaseSpeedFactor = 0f;
	public float SatiationDecreaseSpeedFactor = 0f;

	public List<PlayerItemData> DefaultPlayerItemsList = new List<PlayerItemData>();
	/// <summary>
	/// When not empty, only recipes whose result is one of these item types can be crafted here.
	/// </summary>
	public HashSet<Item.Types> FixedRecipeTypesSet = new HashSet<Item.Types>();

	/// <summary>
	/// A bought map is open; otherwise every requirement the menu lists must be met.
	/// </summary>
	public bool IsLocked()
	{
		GlobalPlayerData data = GlobalPlayerData.S;
		// A purchased paid map opens before any other test, even when its game mode is not
		// available.
		if (Cost > 0 && data.IsMapPurchased(ID))
			return false;

		if (Mode == GameModes.ADVENTURE && !data.AvailableGameModes.Contains(GameModes.ADVENTURE))
			return true;
		if (data.IsSurvivalMode(Mode) && !data.AvailableGameModes.Contains(GameModes.SURVIVAL))
			return true;
		// An unbought paid map is locked whatever else holds, so the requirements below apply only
		// to free maps.
		if (Cost > 0)
			return true;

		// Each mode's best record must reach its minimum. For example, a best of 3 days in the
		// first story mode against a minimum of 5 locks the map, while a minimum of 0 passes for
		// any non-negative record.
		if (data.MaxSurvivedDaysInStory1Mode < MinStory1ModeSurvivedDays ||
			data.MaxSurvivedDaysInStory2Mode < MinStory2ModeSurvivedDays ||
			data.MaxSurvivedDaysInSurvival1Mode < MinSurvival1ModeSurvivedDays ||
			data.MaxSurvivedDaysInSurvival2Mode < MinSurvival2ModeSurvivedDays)
			return true;
		if (data.AdventurePoints < RequiredAdventurePoints)
			return true;
		// Every listed adventure must be completed; an empty list adds no condition.
		for (int i = 0; i < RequiredAdventuresList.Count; i++)
		{
			if (!data.CompletedAdventureIDs.Contains(RequiredAdventuresList[i]))
				return true;
		}
		for (int i = 0; i < RequiredStoryModeQuestsList.Count; i++)
		{
			if (!data.WasStoryQuestEverCompleted(RequiredStoryModeQuestsList[i]))
				return true;
		}
		return false;
	}

	private static void saveList(BinaryWriter writer, List<int> list)
	{
		writer.Write(list.Count);
		for (int i = 0; i < list.Count; i++)
			writer.Write(list[i]);
	}

	private static void loadList(BinaryReader reader, List<int> list)
	{
		// Cleared first, so loading into a used object replaces the list instead of appending to
		// it.
		list.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
			list.Add(reader.ReadInt32());
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		writer.Write((int)Mode);
		writer.Write((byte)MapType);
		// A null string is written as empty, so it loads back as an empty string rather than null.
		writer.Write(SceneName ?? string.Empty);
		writer.Write(SpawnerDataFile ?? string.Empty);
		writer.Write(DayTime);
		writer.Write(Difficulty);
		writer.Write(Cost);
		writer.Write((byte)CostCurrency);
		writer.Write(AdventurePointsReward);
		writer.Write(MinStory1ModeSurvivedDays);
		writer.Write(MinStory2ModeSurvivedDays);
		writer.Write(MinSurvival1ModeSurvivedDays);
		writer.Write(MinSurvival2ModeSurvivedDays);
		writer.Write(RequiredAdventurePoints);
		saveList(writer, RequiredAdventuresList);
		saveList(writer, RequiredStoryModeQuestsList);
		writer.Write(MoraleDecreaseSpeedFactor);
		writer.Write(SatiationDecreaseSpeedFactor);
		writer.Write(DefaultPlayerItemsList.Count);
		for (int i = 0; i < DefaultPlayerItemsList.Count; i++)
			DefaultPlayerItemsList[i].Save(writer);
		writer.Write(FixedRecipeTypesSet.Count);
		// Load rebuilds a set from these values, so the order they are written in does not matter.
		foreach (Item.Types type in FixedRecipeTypesSet)
			writer.Write((int)type);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		Mode = (GameModes)reader.ReadInt32();
		MapType = (MapTypes)reader.ReadByte();
		SceneName = reader.ReadString();
		SpawnerDataFile = reader.ReadString();
		DayTime = reader.ReadInt32();
		Difficulty = reader.ReadInt32();
		Cost = reader.ReadInt32();
		CostCurrency = (CurrencyType)reader.ReadByte();
		AdventurePointsReward = reader.ReadInt32();
		MinStory1ModeSurvivedDays = reader.ReadInt32();
		MinStory2ModeSurvivedDays = reader.ReadInt32();
		MinSurvival1ModeSurvivedDays = reader.ReadInt32();
		MinSurvival2ModeSurvivedDays = reader.ReadInt32();
		RequiredAdventurePoints = reader.ReadInt32();
		loadList(reader, RequiredAdventuresList);
		loadList(reader, RequiredStoryModeQuestsList);
		MoraleDecreaseSpeedFactor = reader.ReadSingle();
		SatiationDecreaseSpeedFactor = reader.ReadSingle();
		// Cleared before reading, so reloading replaces the starting items instead of adding to
		// them.
		DefaultPlayerItemsList.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			PlayerItemData itemData = new PlayerItemData();
			itemData.Load(reader);
			DefaultPlayerItemsList.Add(itemData);
		}
		FixedRecipeTypesSet.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
			FixedRecipeTypesSet.Add((Item.Types)reader.ReadInt32());
	}
}
