/*
 * Keeps a player's running statistics as public counters at three scopes (whole game, current
 * playthrough, current day), plus six private maps that count registrations per item or mob ID.
 * The Register methods add one to a map entry and, for broken gear and kills, also raise the
 * matching counters. The Get and WasAny methods read the maps back, giving 0 or false for IDs
 * never seen. ResetDayStatistics clears the per-day counters, Reset clears counters and maps, and
 * Save and Load stream all of it through a binary writer and reader in one fixed field order that
 * both must keep.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The player's statistics for the current game: totals, the current playthrough, the current day,
/// and per-ID counts of picked, used, broken and killed things for task conditions.
/// </summary>
public class PlayerStats
{
	/// <summary>
	/// Save writes this as a single leading byte, and Load reads that byte back before any field.
	/// </summary>
	private byte version = 0;
	/// <summary>
	/// ResetDayStatistics zeroes the fields ending in PerDay; the CurrentPlaythrough and Total
	/// fields are zeroed only by Reset.
	/// </summary>
	public int CurrentPlaythroughSkillsPoints;
	public int TotalCaughtFishCount;
	public int CollectedSkillPointsPerDay;
	public int ConstructionsBuiltPerDay;
	public int CraftedItemsPerDay;
	public int CurrentPlaythroughConstructionsBuilt;
	public int CurrentPlaythroughCraftedItems;
	public int GameSessionsCount;
	public int InteractiveObjectHitsCount;
	public int SurvivedDaysRecord;
	public int ThrowableWeaponsUsageCount;
	public int TotalCollectedSkillPoints;
	public int TotalConstructionsBuilt;
	public int TotalCraftedItems;
	public int TotalDeathsCount;
	public int TotalFoundItems;
	public int TotalInsanitySeizuresCount;
	public int TotalItemsFedToCampfire;
	public int TotalPickedItemsWeight;
	public int TotalThrownAwayItems;
	public int TotalUsedItems;
	public int TotalViralInfectionsCount;
	public int CurrentPlaythroughDestroyedInteractiveBushes;
	public int CurrentPlaythroughDestroyedInteractiveStones;
	public int CurrentPlaythroughDestroyedInteractiveTrees;
	public int CurrentPlaythroughKilledMobs;
	public int DestroyedInteractiveBushesPerDay;
	public int DestroyedInteractiveStonesPerDay;
	public int DestroyedInteractiveTreesPerDay;
	public int KilledMobsPerDay;
	public int TotalAchievements;
	public int TotalBackstabsCount;
	public int TotalBrokenArmorsCount;
	public int TotalBrokenWeaponsCount;
	public int TotalChoppedTrees;
	public int TotalCompletedMainTasks;
	public int TotalCompletedOptionalTasks;
	public int TotalCrushedRocks;
	public int TotalDestroyedBushes;
	public int TotalDestroyedMushrooms;
	public int TotalGrassPicked;
	public int TotalHeadshotsCount;
	public int TotalMobsKilled;
	public int TotalTeleportationsCount;
	/// <summary>
	/// This is the only long field, so it is written as 8 bytes and read with ReadInt64; changing
	/// its type changes the stream layout.
	/// </summary>
	public long TotalGameTime;
	/// <summary>
	/// The float fields are written as 4-byte singles after TotalGameTime, in the order declared
	/// here.
	/// </summary>
	public float CurrentPlaythroughTravelledDistance;
	public float MaxInflictedDamage;
	public float MaxTakenDamage;
	public float TotalInflictedDamage;
	public float TotalSustainedDamage;
	public float TravelledDistance;
	public float TravelledDistancePerDay;
	public float TotalSleepHours;

	/// <summary>
	/// Each map counts registrations per ID, and an ID missing from a map counts as zero. The maps
	/// are private, so only register, Reset and loadMap change them.
	/// </summary>
	private Dictionary<int, int> mobKillsMap = new Dictionary<int, int>();
	private Dictionary<int, int> pickedItemsMap = new Dictionary<int, int>();
	private Dictionary<int, int> pickedWeaponsMap = new Dictionary<int, int>();
	private Dictionary<int, int> usedItemsMap = new Dictionary<int, int>();
	private Dictionary<int, int> brokenArmorMap = new Dictionary<int, int>();
	private Dictionary<int, int> brokenWeaponsMap = new Dictionary<int, int>();

	/// <summary>
	/// Adds one to the count for id. TryGetValue leaves count at 0 for a missing key, so the first
	/// call for an ID stores 1 and the next stores 2, without a separate insert path.
	/// </summary>
	private static void register(Dictionary<int, int> map, int id)
	{
		int count;
		map.TryGetValue(id, out count);
		map[id] = count + 1;
	}

	/// <summary>
	/// Returns 0 instead of throwing for an ID never registered. For example, asking for mob 5
	/// after only mob 3 was killed gives 0.
	/// </summary>
	private static int getCount(Dictionary<int, int> map, int id)
	{
		int count;
		return map.TryGetValue(id, out count) ? count : 0;
	}

	/// <summary>
	/// These three change only their map; TotalFoundItems, TotalUsedItems and the other totals are
	/// not touched here.
	/// </summary>
	public void RegisterPickedItem(int itemID) { register(pickedItemsMap, itemID); }
	public void RegisterPickedWeapon(int itemID) { register(pickedWeaponsMap, itemID); }
	public void RegisterUsedItem(int itemID) { register(usedItemsMap, itemID); }

	/// <summary>
	/// Raises both the per-ID count and TotalBrokenArmorsCount. After calls with IDs 4, 4 and 9,
	/// the total is 3 and GetBrokenArmorCount(4) is 2.
	/// </summary>
	public void RegisterBrokenArmor(int itemID)
	{
		register(brokenArmorMap, itemID);
		TotalBrokenArmorsCount++;
	}

	/// <summary>
	/// Works the same way as RegisterBrokenArmor, but for weapons and TotalBrokenWeaponsCount.
	/// </summary>
	public void RegisterBrokenWeapons(int itemID)
	{
		register(brokenWeaponsMap, itemID);
		TotalBrokenWeaponsCount++;
	}

	/// <summary>
	/// One kill raises the per-mob count and the game, playthrough and day kill counters together,
	/// so those counters move in step between resets.
	/// </summary>
	public void RegisterKilledMob(int mobID)
	{
		register(mobKillsMap, mobID);
		TotalMobsKilled++;
		CurrentPlaythroughKilledMobs++;
		KilledMobsPerDay++;
	}

	public int GetMobKillsCount(int mobID) { return getCount(mobKillsMap, mobID); }
	public int GetPickedItemsCount(int itemID) { return getCount(pickedItemsMap, itemID); }
	public int GetPickedWeaponsCount(int itemID) { return getCount(pickedWeaponsMap, itemID); }
	public int GetUsedItemsCount(int itemID) { return getCount(usedItemsMap, itemID); }
	public int GetBrokenArmorCount(int itemID) { return getCount(brokenArmorMap, itemID); }
	public int GetBrokenWeaponsCount(int itemID) { return getCount(brokenWeaponsMap, itemID); }

	/// <summary>
	/// These turn true once any ID has an entry in the map; entries go away only through Reset or
	/// through a Load that clears the map.
	/// </summary>
	public bool WasAnyMobKilled() { return mobKillsMap.Count > 0; }
	public bool WasAnyItemPicked() { return pickedItemsMap.Count > 0; }
	public bool WasAnyWeaponPicked() { return pickedWeaponsMap.Count > 0; }
	public bool WasAnyItemUsed() { return usedItemsMap.Count > 0; }
	public bool WasAnyArmorBroken() { return brokenArmorMap.Count > 0; }
	public bool WasAnyWeaponBroken() { return brokenWeaponsMap.Count > 0; }

	/// <summary>
	/// Called when a day is survived: only the per-day counters start again.
	/// </summary>
	public void ResetDayStatistics()
	{
		// ResetDayStatistics zeroes exactly the eight PerDay fields. The playthrough and total
		// counters, SurvivedDaysRecord and the per-ID maps keep their values.
		CollectedSkillPointsPerDay = 0;
		ConstructionsBuiltPerDay = 0;
		CraftedItemsPerDay = 0;
		DestroyedInteractiveBushesPerDay = 0;
		DestroyedInteractiveStonesPerDay = 0;
		DestroyedInteractiveTreesPerDay = 0;
		KilledMobsPerDay = 0;
		TravelledDistancePerDay = 0f;
	}

	/// <summary>
	/// A new game: everything starts from zero.
	/// </summary>
	public void Reset()
	{
		CurrentPlaythroughSkillsPoints = 0;
		TotalCaughtFishCount = 0;
		CollectedSkillPointsPerDay = 0;
		ConstructionsBuiltPerDay = 0;
		CraftedItemsPerDay = 0;
		CurrentPlaythroughConstructionsBuilt = 0;
		CurrentPlaythroughCraftedItems = 0;
		GameSessionsCount = 0;
		InteractiveObjectHitsCount = 0;
		SurvivedDaysRecord = 0;
		ThrowableWeaponsUsageCount = 0;
		TotalCollectedSkillPoints = 0;
		TotalConstructionsBuilt = 0;
		TotalCraftedItems = 0;
		TotalDeathsCount = 0;
		TotalFoundItems = 0;
		TotalInsanitySeizuresCount = 0;
		TotalItemsFedToCampfire = 0;
		TotalPickedItemsWeight = 0;
		TotalThrownAwayItems = 0;
		TotalUsedItems = 0;
		TotalViralInfectionsCount = 0;
		CurrentPlaythroughDestroyedInteractiveBushes = 0;
		CurrentPlaythroughDestroyedInteractiveStones = 0;
		CurrentPlaythroughDestroyedInteractiveTrees = 0;
		CurrentPlaythroughKilledMobs = 0;
		DestroyedInteractiveBushesPerDay = 0;
		DestroyedInteractiveStonesPerDay = 0;
		DestroyedInteractiveTreesPerDay = 0;
		KilledMobsPerDay = 0;
		TotalAchievements = 0;
		TotalBackstabsCount = 0;
		TotalBrokenArmorsCount = 0;
		TotalBrokenWeaponsCount = 0;
		TotalChoppedTrees = 0;
		TotalCompletedMainTasks = 0;
		TotalCompletedOptionalTasks = 0;
		TotalCrushedRocks = 0;
		TotalDestroyedBushes = 0;
		TotalDestroyedMushrooms = 0;
		TotalGrassPicked = 0;
		TotalHeadshotsCount = 0;
		TotalMobsKilled = 0;
		TotalTeleportationsCount = 0;
		TotalGameTime = 0;
		CurrentPlaythroughTravelledDistance = 0f;
		MaxInflictedDamage = 0f;
		MaxTakenDamage = 0f;
		TotalInflictedDamage = 0f;
		TotalSustainedDamage = 0f;
		TravelledDistance = 0f;
		TravelledDistancePerDay = 0f;
		TotalSleepHours = 0f;
		// The maps are cleared in place rather than replaced, so the same dictionary instances
		// stay in use.
		mobKillsMap.Clear();
		pickedItemsMap.Clear();
		pickedWeaponsMap.Clear();
		usedItemsMap.Clear();
		brokenArmorMap.Clear();
		brokenWeaponsMap.Clear();
	}

	/// <summary>
	/// Writes an Int32 entry count, then one Int32 key and one Int32 value per entry; an empty map
	/// is just a count of 0. Entries come out in the dictionary's enumeration order, which loadMap
	/// does not rely on.
	/// </summary>
	private static void saveMap(BinaryWriter writer, Dictionary<int, int> map)
	{
		writer.Write(map.Count);
		foreach (KeyValuePair<int, int> pair in map)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value);
		}
	}

	private static void loadMap(BinaryReader reader, Dictionary<int, int> map)
	{
		// Clearing first makes the loaded entries replace what the map held instead of merging
		// with it.
		map.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			int key = reader.ReadInt32();
			// Uses indexer assignment rather than Add, so a key repeated in the stream keeps its
			// last value instead of throwing.
			map[key] = reader.ReadInt32();
		}
	}

	/// <summary>
	/// Writes the version byte, 44 ints, one long, eight floats, then the six maps. Load reads the
	/// same sequence, so a field added, removed or moved must change in both methods at the same
	/// position.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(CurrentPlaythroughSkillsPoints);
		writer.Write(TotalCaughtFishCount);
		writer.Write(CollectedSkillPointsPerDay);
		writer.Write(ConstructionsBuiltPerDay);
		writer.Write(CraftedItemsPerDay);
		writer.Write(CurrentPlaythroughConstructionsBuilt);
		writer.Write(CurrentPlaythroughCraftedItems);
		writer.Write(GameSessionsCount);
		writer.Write(InteractiveObjectHitsCount);
		writer.Write(SurvivedDaysRecord);
		writer.Write(ThrowableWeaponsUsageCount);
		writer.Write(TotalCollectedSkillPoints);
		writer.Write(TotalConstructionsBuilt);
		writer.Write(TotalCraftedItems);
		writer.Write(TotalDeathsCount);
		writer.Write(TotalFoundItems);
		writer.Write(TotalInsanitySeizuresCount);
		writer.Write(TotalItemsFedToCampfire);
		writer.Write(TotalPickedItemsWeight);
		writer.Write(TotalThrownAwayItems);
		writer.Write(TotalUsedItems);
		writer.Write(TotalViralInfectionsCount);
		writer.Write(CurrentPlaythroughDestroyedInteractiveBushes);
		writer.Write(CurrentPlaythroughDestroyedInteractiveStones);
		writer.Write(CurrentPlaythroughDestroyedInteractiveTrees);
		writer.Write(CurrentPlaythroughKilledMobs);
		writer.Write(DestroyedInteractiveBushesPerDay);
		writer.Write(DestroyedInteractiveStonesPerDay);
		writer.Write(DestroyedInteractiveTreesPerDay);
		writer.Write(KilledMobsPerDay);
		writer.Write(TotalAchievements);
		writer.Write(TotalBackstabsCount);
		writer.Write(TotalBrokenArmorsCount);
		writer.Write(TotalBrokenWeaponsCount);
		writer.Write(TotalChoppedTrees);
		writer.Write(TotalCompletedMainTasks);
		writer.Write(TotalCompletedOptionalTasks);
		writer.Write(TotalCrushedRocks);
		writer.Write(TotalDestroyedBushes);
		writer.Write(TotalDestroyedMushrooms);
		writer.Write(TotalGrassPicked);
		writer.Write(TotalHeadshotsCount);
		writer.Write(TotalMobsKilled);
		writer.Write(TotalTeleportationsCount);
		writer.Write(TotalGameTime);
		writer.Write(CurrentPlaythroughTravelledDistance);
		writer.Write(MaxInflictedDamage);
		writer.Write(MaxTakenDamage);
		writer.Write(TotalInflictedDamage);
		writer.Write(TotalSustainedDamage);
		writer.Write(TravelledDistance);
		writer.Write(TravelledDistancePerDay);
		writer.Write(TotalSleepHours);
		// The map order here must match the loadMap order in Load, or counts would land in the
		// wrong maps.
		saveMap(writer, mobKillsMap);
		saveMap(writer, pickedItemsMap);
		saveMap(writer, pickedWeaponsMap);
		saveMap(writer, usedItemsMap);
		saveMap(writer, brokenArmorMap);
		saveMap(writer, brokenWeaponsMap);
	}

	/// <summary>
	/// Reads in exactly the order Save writes. If the stream ends early, BinaryReader throws part
	/// way, and the fields read before that point are already overwritten.
	/// </summary>
	public void Load(BinaryReader reader)
	{
		// Reads the leading byte that Save writes from version, so the next read starts at the
		// first Int32 field.
		byte loadedVersion = reader.ReadByte();
		CurrentPlaythroughSkillsPoints = reader.ReadInt32();
		TotalCaughtFishCount = reader.ReadInt32();
		CollectedSkillPointsPerDay = reader.ReadInt32();
		ConstructionsBuiltPerDay = reader.ReadInt32();
		CraftedItemsPerDay = reader.ReadInt32();
		CurrentPlaythroughConstructionsBuilt = reader.ReadInt32();
		CurrentPlaythroughCraftedItems = reader.ReadInt32();
		GameSessionsCount = reader.ReadInt32();
		InteractiveObjectHitsCount = reader.ReadInt32();
		SurvivedDaysRecord = reader.ReadInt32();
		ThrowableWeaponsUsageCount = reader.ReadInt32();
		TotalCollectedSkillPoints = reader.ReadInt32();
		TotalConstructionsBuilt = reader.ReadInt32();
		TotalCraftedItems = reader.ReadInt32();
		TotalDeathsCount = reader.ReadInt32();
		TotalFoundItems = reader.ReadInt32();
		TotalInsanitySeizuresCount = reader.ReadInt32();
		TotalItemsFedToCampfire = reader.ReadInt32();
		TotalPickedItemsWeight = reader.ReadInt32();
		TotalThrownAwayItems = reader.ReadInt32();
		TotalUsedItems = reader.ReadInt32();
		TotalViralInfectionsCount = reader.ReadInt32();
		CurrentPlaythroughDestroyedInteractiveBushes = reader.ReadInt32();
		CurrentPlaythroughDestroyedInteractiveStones = reader.ReadInt32();
		CurrentPlaythroughDestroyedInteractiveTrees = reader.ReadInt32();
		CurrentPlaythroughKilledMobs = reader.ReadInt32();
		DestroyedInteractiveBushesPerDay = reader.ReadInt32();
		DestroyedInteractiveStonesPerDay = reader.ReadInt32();
		DestroyedInteractiveTreesPerDay = reader.ReadInt32();
		KilledMobsPerDay = reader.ReadInt32();
		TotalAchievements = reader.ReadInt32();
		TotalBackstabsCount = reader.ReadInt32();
		TotalBrokenArmorsCount = reader.ReadInt32();
		TotalBrokenWeaponsCount = reader.ReadInt32();
		TotalChoppedTrees = reader.ReadInt32();
		TotalCompletedMainTasks = reader.ReadInt32();
		TotalCompletedOptionalTasks = reader.ReadInt32();
		TotalCrushedRocks = reader.ReadInt32();
		TotalDestroyedBushes = reader.ReadInt32();
		TotalDestroyedMushrooms = reader.ReadInt32();
		TotalGrassPicked = reader.ReadInt32();
		TotalHeadshotsCount = reader.ReadInt32();
		TotalMobsKilled = reader.ReadInt32();
		TotalTeleportationsCount = reader.ReadInt32();
		// Reads 8 bytes here, matching the long that Save writes for TotalGameTime.
		TotalGameTime = reader.ReadInt64();
		CurrentPlaythroughTravelledDistance = reader.ReadSingle();
		MaxInflictedDamage = reader.ReadSingle();
		MaxTakenDamage = reader.ReadSingle();
		TotalInflictedDamage = reader.ReadSingle();
		TotalSustainedDamage = reader.ReadSingle();
		TravelledDistance = reader.ReadSingle();
		TravelledDistancePerDay = reader.ReadSingle();
		TotalSleepHours = reader.ReadSingle();
		// Each call clears its map before filling it, so counts held before the load do not
		// survive it.
		loadMap(reader, mobKillsMap);
		loadMap(reader, pickedItemsMap);
		loadMap(reader, pickedWeaponsMap);
		loadMap(reader, usedItemsMap);
		loadMap(reader, brokenArmorMap);
		loadMap(reader, brokenWeaponsMap);
	}
}
