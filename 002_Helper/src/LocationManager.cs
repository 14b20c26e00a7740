/*
 * Describes game locations, each one a scene with map texture, spawn zone file, level requirement,
 * map position and default items, and keeps a singleton that indexes them by ID and by scene name.
 * Data is loaded lazily on first access, and Reload refills the existing instance. Each record
 * writes a version byte and its fields in a fixed order that Load reads back.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
//
public class LocationData : ISerializable
{
	private byte version = 0;
	//
	public int ID = 0;
	public string SceneName = string.Empty;
	public string MapTextureName = string.Empty;
	public string SpawnZonesFileName = string.Empty;
	public int RequiredLevel = 0;
	/// <summary>
	/// Position of the location on the UI map, as percentages.
	/// </summary>
	public int UIMapXPosPercent = 0;
	public int UIMapYPosPercent = 0;
	public bool IsDebugLocation = false;
	//
	public List<PlayerItemData> DefaultPlayerItemsList = new List<PlayerItemData>(2);
	//
	private string title = string.Empty;
	//
	public string Title
	{
		get
		{
			// The localized title is cached only when it is non-empty; otherwise the lookup is
			// repeated on each access.
			if (title.Length == 0)
				title = Locale.Instance.Get("Locations/" + SceneName, string.Empty);
			//
			return title;
		}
	}
	//
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		//
		writer.Write(ID);
		writer.Write(SceneName);
		writer.Write(MapTextureName);
		writer.Write(SpawnZonesFileName);
		writer.Write(RequiredLevel);
		writer.Write(UIMapXPosPercent);
		writer.Write(UIMapYPosPercent);
		writer.Write(IsDebugLocation);
		// The count comes first, so Load knows how many item records follow.
		writer.Write(DefaultPlayerItemsList.Count);
		for(int i = 0; i < DefaultPlayerItemsList.Count; i++)
			DefaultPlayerItemsList[i].Save(writer);
	}
	//
	public void Load(BinaryReader reader)
	{
		byte instanceVersion = reader.ReadByte();
		//
		ID = reader.ReadInt32();
		SceneName = reader.ReadString();
		MapTextureName = reader.ReadString();
		SpawnZonesFileName = reader.ReadString();
		RequiredLevel = reader.ReadInt32();
		UIMapXPosPercent = reader.ReadInt32();
		UIMapYPosPercent = reader.ReadInt32();
		IsDebugLocation = reader.ReadBoolean();
		//
		int itemsCount = reader.ReadInt32();
		// Items are appended, so loading twice into one object would duplicate them.
		for (int i = 0; i < itemsCount; i++)
		{
			PlayerItemData currentPlayerItem = new PlayerItemData();
			currentPlayerItem.Load(reader);
			//
			DefaultPlayerItemsList.Add(currentPlayerItem);
		}
	}
}
//
public class LocationsManager : ISerializable
{
	private static LocationsManager instance = null;
	//
	public static LocationsManager S
	{
		get
		{
			if (instance == null)
				createInstance();
			//
			return instance;
		}
	}
	//
	public static void Reload()
	{
		if (instance != null)
			instance.LoadData();
		else
			createInstance();
	}
	//
	public static bool IsInitialized
	{
		// Unlike S, this check does not create or load the instance.
		get { return instance != null; }
	}
	//
	private static void createInstance()
	{
		instance = new LocationsManager();
		instance.LoadData();
	}
	//
	private byte version = 0;
	//
	public Dictionary<int, LocationData> LocationsMap = new Dictionary<int, LocationData>();
	public Dictionary<string, LocationData> LocationNamesMap = new Dictionary<string, LocationData>();
	//
	public LocationData this[int locationID]
	{
		get
		{
			LocationData locationData = null;
			if (LocationsMap.TryGetValue(locationID, out locationData))
				return locationData;
			//
			return null;
		}
	}
	//
	public LocationData FindLocationData(string locationSceneName)
	{
		// The query is lowercased, but keys are stored exactly as SceneName was loaded, so only
		// entries whose SceneName is lowercase can be found.
		locationSceneName = locationSceneName.ToLower();
		//
		LocationData locationData = null;
		if (LocationNamesMap.TryGetValue(locationSceneName, out locationData) == false)
			return null;
		//
		return locationData;
	}
	//
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData("Locations", "Data", this);
	}
	//
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		// Only LocationsMap is written; Load rebuilds the name map from the same records.
		writer.Write(LocationsMap.Count);
		//
		foreach (KeyValuePair<int, LocationData> kvp in LocationsMap)
			kvp.Value.Save(writer);;
	}
	//
	public void Load(BinaryReader reader)
	{
		byte instanceVersion = reader.ReadByte();
		//
		LocationsMap.Clear();
		LocationNamesMap.Clear();
		//
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			LocationData locationData = new LocationData();
			locationData.Load(reader);
			//
			LocationsMap.Add(locationData.ID, locationData);
			LocationNamesMap.Add(locationData.SceneName, locationData);
		}
	}
}
